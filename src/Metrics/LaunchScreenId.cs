namespace Metrics.Events
{
	// Named only by an alias in PopupController.
	public enum LaunchScreenId { }
}
