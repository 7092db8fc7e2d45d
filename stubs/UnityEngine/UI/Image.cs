// Stand-in for UnityEngine.UI.Image: named by a script's using alias only.
namespace UnityEngine.UI
{
	public class Image : Behaviour { }
}
