// Stand-in for retinaPro (per-device atlas selection): no retina atlas here, so sharedInstance stays null.
public class retinaProRuntimeDevice {
	public float pixelSize = 1f;
}

public class retinaProAtlasController {
	public static retinaProAtlasController sharedInstance;

	public bool getActiveDevice (out retinaProRuntimeDevice device) {
		device = new retinaProRuntimeDevice();
		return true;
	}
}
