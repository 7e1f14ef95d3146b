// Plain stand-in for the Google Play Games sign-in and achievements service, which cannot be had
// here: sign-in never succeeds, so no achievement is reported.
public class GPGSMgr
{
    public static GPGSMgr single { get; } = new GPGSMgr();
    public int nSignInTries { get; private set; }

    public void InitializeGPGS() => nSignInTries++;
    public void CheckAchievement() { }
}
