// Stands in for Google Play services' Status, the result type src's Result interface names.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }
}
