/*
 * Event payload carrying one RECXFaceCameraSettingType value to handlers.
 */
using System;

public class RecxFaceCameraSettingHiddenEventArgs : EventArgs {
	public RECXFaceCameraSettingType recordFaceCameraSettingType;
}
