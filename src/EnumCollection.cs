/*
 * The game's enums. Texts, achievements and in-app types are also looked up by name (LanguageDB entries,
 * the saved achievement lists, the server's in-app "type" strings), so those names are the data's names.
 * The first member of GameText, Game3dText and achiments is the one an unset LocalText/Local3DText holds.
 */
namespace EnumCollection
{
    public enum requestMethode { post, get }

    public enum GameText
    {
        None,
        InternetConnectionError,
        TimeOut,
        Oops,
        NameRepetitive,
        accept_policy_error,
        Maximum,
        get_1000_second_gitf,
        register,
        accept_policy,
        privacy_policy,
        level_up,
        board_full,
        no_car_to_give,
        new_car
    }

    public enum Game3dText { None }

    public enum PanelType
    {
        // named by the code
        BGCoinPanel,
        CarShopPanel,
        ExitPanel,
        GroupsPanel,
        InAppPurchasePanel,
        NewElemanDiscovered,
        NotEnoghSpace,
        YouHaveNotThisElemanToHelp,
        levelUp,
        // the other panels of the main scene, so PanelNavigator can tell them apart
        AchivmentPanel,
        LeaderBoardPanel,
        ProfilePanel,
        SettingsPanel,
        ResetGamePanel,
        FakeShopPanel,
        HelpPanel,
        ManagerMessagePanel
    }

    // the names of the saved and configured achievement lists; NONE marks a LocalText that shows none
    public enum achiments
    {
        NONE,
        none,
        OpenBoxe,
        OpenAwardBox,
        TapCount,
        MergeCount,
        BuyEleman,
        DiscoverEleman,
        ReachLevel,
        HelpOthers
    }

    public enum Languages { english, persian, chinese, french, spanish }

    // the server's in-app "type" strings; GameContent.inAppIcons is indexed by these numbers
    public enum inAppType { removeAds, increaseRandomBox, elemanBaseLevelUp, coinPack }

    public enum UIElement
    {
        none,
        tapSlider,
        playerCoin,
        shopping,
        CoinPerSecound,
        doubleCoinIcon,
        levelMergeCount,
        gameLevel,
        gridIsFull,
        massage,
        groupUpdate,
        avatar,
        nickName
    }

    public enum adsType { none, banner, image, video }

    public enum adsGoal { doubleBGcoin }

    public enum boxType { none, normal_0, normal_1, normal_2, normal_3, normal_4, openBox, award, shopping }

    public enum ParticleType { explosion, boxBrocke, carMerge, randomBox, starTrial }

    // the first-run tutorial steps (GuidClass); a step's "Finish" is the next step's start
    public enum GuidIndex
    {
        bgCoinSituation = 0,
        openBoxGuidMessage = 1,
        openBoxGuid = 2,
        openBoxGuidFinish = 3,
        MergeGuid = 3,
        MergeGuidFinish = 4,
        TapCountGuid = 4,
        TapCountGuidFinish = 5,
        shopGuid = 5,
        shopGuidFinish = 6,
        BuyEleman = 7,
        BuyElemanSpecials = 8
    }

    // the random-box pack is offered once a car of level randomPackMaxLevel is found and the game level
    // is at least randomPackMinLevel
    public enum MaxLevel { randomPackMinLevel = 2, randomPackMaxLevel = 5 }

    // a base-level pack of value v is offered when v <= best car level - BaseEleman (or v is the first, 1)
    public enum MaxElemanLevelMinusValue { BaseEleman = 3 }

    // Achiv: the count of an achievement with no counter; BaseEleman: the first base-level pack's value;
    // elemanLevel: the lowest car level; gameLevelSystem: the lowest car level that earns coins
    public enum MinimumValue { Achiv = 0, BaseEleman = 1, elemanLevel = 0, gameLevelSystem = 0 }

    // a claimed level is saved as 1
    public enum AchivClamdState { noClammed = 0 }

    // the three levels of an achievement (index in its list)
    public enum achivLevel { basicLevel = 0, lowLevel = 1, highLevel = 2 }

    // an achievement level's award when the config gives none: this many seconds of coin production
    public enum achivAward { basicAward = 120, lowAward = 600, highAward = 1800 }

    // the price of the first car of the lowest level, before any was bought
    public enum Prices { baseElemanPrice = 100 }
}
