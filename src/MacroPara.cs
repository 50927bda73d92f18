using UnityEngine;

/// <summary>
/// Shared game state: the mission flag, the game header (head, song name) and the certificate and
/// seal that GameOverWindow shows after GameInterface.SaveEndServer.
/// </summary>
public static class MacroPara
{
    /// <summary>
    /// Challenge mode, set by ConfirmWindow.
    /// </summary>
    public static bool isMission;
    /// <summary>
    /// The song ended normally, so the game window keeps AboutMidi when hidden for the result.
    /// </summary>
    public static bool isNormalOver;
    public static bool isGetSeal;
    public static bool isGetBook;
    public static Sprite head;
    public static string songName = string.Empty;
    public static CertificateInfo Book_Info = new CertificateInfo();

    /// <summary>
    /// Back to the state after start-up; called from GameManager.Init on every login screen.
    /// </summary>
    public static void Init()
    {
        isMission = false;
        isNormalOver = false;
        isGetSeal = false;
        isGetBook = false;
        head = null;
        songName = string.Empty;
        Book_Info = new CertificateInfo();
    }
}
