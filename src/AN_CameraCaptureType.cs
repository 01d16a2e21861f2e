/// <summary>
/// Camera capture choice: thumbnail is 0, full-size photo is 1.
/// </summary>
public enum AN_CameraCaptureType
{
	Thumbnail = 0,
	FullSizePhoto = 1,
}
