using CC;

public partial class pageDefence : UIMgr
{
    /// <summary>
    /// The yes answers to the page's questions, by key: each goes on with the step it asked
    /// about. A skip marks the step done, so NextScene moves past it.
    /// </summary>
    public override void YesOrNo(string strKey)
    {
        switch (strKey)
        {
            case "SkipBuild":
                RealSkipBuild();
                break;
            case "NextDay":
                // The rewards still unclaimed are left behind.
                bBattleRewardEnd = true;
                PlaySoundOneShot("Sword confirm");
                NextScene();
                break;
            case "SkipRewardSelect":
                NextScene();
                break;
            case "MonsterBatch":
                SaveMonsterBatch(true);
                break;
            case "EnoughSoul":
                OnSacrifice(true);
                break;
            case "SkipMonEquipSet":
                bMonEquipSet = true;
                NextScene();
                break;
            case "SkipMWCompose":
                bMWCompose = true;
                NextScene();
                break;
            case "SkipMonCompose":
                bMonCompose = true;
                NextScene();
                break;
            case "SkipUnitSkillChange":
                bUnitSkillChangeEnd = true;
                NextScene();
                break;
        }
    }
}
