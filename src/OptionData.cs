/*
 * A new PlayerData gets these defaults: sound on at full volume, effects and texts shown, the
 * other switches off, language 0.
 */
namespace CC
{
    /// <summary>
    /// The player's settings (GC.option).
    /// </summary>
    public class OptionData
    {
        public bool bMute = false;
        public float fBgmVolume = 1f;
        public float fEffectVolume = 1f;
        public bool bShowEffect = true;
        public bool bShowDmageText = true;
        public bool bShowBuffText = true;
        public bool bShowPowerDesc = true;
        public bool isAutoMWAtk = false;
        public bool bGentleman = false;
        public int nLanguage = 0;
    }
}
