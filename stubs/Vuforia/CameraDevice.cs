// Stand-in for Vuforia: CameraDevice, in the global namespace as the QCAR-era extension had it (ScaleformMovie names
// it without `using Vuforia`). The device camera has a torch: setting its mode succeeds, is kept and printed.

public class CameraDevice
{
    private static CameraDevice s_Instance;
    private bool m_TorchOn;

    public static CameraDevice Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CameraDevice();
            }
            return s_Instance;
        }
    }

    public bool SetFlashTorchMode(bool on)
    {
        m_TorchOn = on;
        UnityEngine.Debug.Log("Vuforia: CameraDevice.SetFlashTorchMode(" + on + ")");
        return true;
    }
}
