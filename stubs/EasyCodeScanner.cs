// Stand-in for the QR scanner plug-in: opening the scanner prints its title; the host sends the scanned
// code to QRCode (the start's `scan CODE`). Plain; not the plug-in's code.
public static class EasyCodeScanner
{
    public static void launchScanner(bool showUI, string title, int symbols, bool forceLandscape) => UnityEngine.Debug.Log("Scanner opened: " + title);
}
