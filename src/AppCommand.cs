/// <summary>
/// The commands the log records as sent to or received from the device and the update service.
/// </summary>
internal enum AppCommand
{
	UPDATE_SW,
	LOAD_PRESET_FROM_DEVICE,
	LOAD_PRESET_TO_DEVICE
}
