namespace Module.Core.Constants
{
    /// <summary>
    /// Values shared by the screens that show and scan Syriria QR codes.
    /// </summary>
    public static class ScanQrConstant
    {
    }
}
