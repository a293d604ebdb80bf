/*
 * The main scene (build index 1): the camera, the board (tiles, the piece prefab, the grid clip that
 * opens tiles level by level), the main panel with its buttons (shown step by step by the tutorial's
 * "mainPanel" clip), one panel per PanelType for PanelNavigator, the tutorial guides, the per-level
 * helps, the manager message and the shops. GameInit and ServerCommunications come from the entry scene.
 */
using System;
using System.Collections.Generic;
using EnumCollection;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameStart
{
    /// <summary>
    /// Columns is the tile count per board row, and HelpLevels the number of level helps built in
    /// Helps.
    /// </summary>
    const int TileLayer = 8, PieceLayer = 9, Columns = 5, HelpLevels = 5;
    /// <summary>
    /// The distance in world units between neighbouring tile centres, across and down.
    /// </summary>
    const float TileStep = 1.05f;

    /// <summary>
    /// These three are shared with Panel(). nav and panelRoot must be set before the first Panel
    /// call, and panels gathers every PanelID for the navigator.
    /// </summary>
    static PanelNavigator nav;
    static Transform panelRoot;
    static readonly List<PanelID> panels = new List<PanelID>();

    /// <summary>
    /// The order matters here. nav and panelRoot come before any panel, the board before Guides
    /// (which takes its first two tiles), and every Panel call before the fill-in loop, Helps and
    /// the allPanels assignment.
    /// </summary>
    static void BuildMain()
    {
        Common();
        var cam = Add<Camera>("MainCamera");
        cam.orthographicSize = 5;
        cam.transform.position = new Vector3(0, 0, -10);
        nav = Add<PanelNavigator>("PanelNavigator", canvas);
        panelRoot = Go("Panels", canvas).transform;
        // Cleared so that building the scene again does not keep the last build's PanelIDs.
        panels.Clear();

        var grid = Board();
        MakeSpawner();
        var game = Add<GameManager>("GameManager");
        var settings = Add<GameSettings>("GameSettings");

        // The main panel. Its parts: header (coins, coins a second, group badge), tap area, car shop button, bottom bar.
        var main = Go("mainPanel", canvas);
        var header = Go("header", main.transform);
        var coinIcon = Img(header.transform, "coinIcon", "coin");
        // The coin icon's world position is also where the star trail flies, through OtherPanels.
        coinIcon.transform.position = new Vector3(0, 4.3f, 0);
        var groupIcon = Img(header.transform, "groupIcon", "group_badge").gameObject;
        var coins = header.AddComponent<HeaderController>();
        coins.coinCount = Txt(header.transform, "coinCount");
        coins.coinPerSecond = Txt(header.transform, "coinPerSecond");
        var tapArea = Go("tapArea", main.transform);
        var tap = Btn(tapArea.transform, "tapButton", () => game.Tap(true));
        var updater = tap.gameObject.AddComponent<tapButtonUpdater>();
        updater.iconPlace1 = Img(tap.transform, "icon");
        updater.iconPlace2 = Img(tapArea.transform, "nextBoxIcon");
        // Level(i) pairs the base-level-up sprite with the closed-box sprite of the same index;
        // level1..level5 take indices 0..4.
        Sprite[] Level(int i) => new[] { Spr("baseLevelUp_" + i), Spr("box_normal_" + i) };
        updater.level1 = Level(0); updater.level2 = Level(1); updater.level3 = Level(2); updater.level4 = Level(3); updater.level5 = Level(4);

        var shop = Panel(PanelType.CarShopPanel).AddComponent<CarShopPanel>();
        shop.conterntParent = Go("carList", shop.transform).transform;
        // A row template under prefabs; CarShopPanel instantiates one copy per shop entry.
        var carRow = Img(prefabs, "carRow").gameObject.AddComponent<CarShopItem>();
        carRow.icon = Img(carRow.transform, "icon");
        carRow.elemanName = LTxt(carRow.transform, "name");
        carRow.price = Txt(carRow.transform, "price");
        // No handler here, because CarShopItem.SetInfo wires the buy button itself.
        carRow.buyButton = Btn(carRow.transform, "buyButton", null);
        shop.carShopItem = carRow.gameObject;
        var shopButton = Btn(main.transform, "carShopButton", shop.CarShopButtonClicked);
        var newCar = shopButton.gameObject.AddComponent<newCarCalmed>();
        newCar.aniamtor = shopButton.gameObject.AddComponent<Animator>();
        newCar.selfButton = shopButton.GetComponent<Image>();
        newCar.newItemIcon = Img(shopButton.transform, "newMark", "new_mark", false).gameObject;
        // The tutorial's copy of the button calls the same handler, which runs tutorial step 7
        // while the tutorial waits at step 6.
        newCar.tutorialButton = Btn(shopButton.transform, "carShopTutorialButton", shop.CarShopButtonClicked).gameObject;

        var bar = Go("bottomBar", main.transform).transform;
        var achivButton = Btn(bar, "achievementsButton", () => nav.ShowThisPanel(PanelType.AchivmentPanel));
        var sign = achivButton.gameObject.AddComponent<AchivmentClameRevicer>();
        // Eight achievements: the ten members minus none and NONE.
        sign.AllAchivmentsEnums = Achivements();
        sign.WonderSignImage = Img(achivButton.transform, "achievementSign", "wonder_sign", false).gameObject;
        Btn(bar, "groupsButton", () => nav.ShowThisPanel(PanelType.GroupsPanel));
        var controller = main.AddComponent<MainPanelController>();
        controller.headerGroupIcon = groupIcon;
        controller.iapButton = Btn(bar, "iapButton", () => nav.ShowThisPanel(PanelType.InAppPurchasePanel)).gameObject;
        // Each lambda captures its own foreach variable, so every bar button opens its own panel.
        foreach (var (name, type) in new[] { ("settingsButton", PanelType.SettingsPanel), ("profileButton", PanelType.ProfilePanel),
            ("helpButton", PanelType.HelpPanel), ("fakeShopButton", PanelType.FakeShopPanel) })
            Btn(bar, name, () => nav.ShowThisPanel(type));

        AchivementsPanel();
        GroupsPanel(groupIcon);
        InAppPanels();
        SettingsPanels(settings);
        OtherPanels(coinIcon.transform);
        // Any PanelType not built above gets a bare panel with only a close button, so the
        // navigator has one for each member. LeaderBoardPanel and HelpPanel come from here, and
        // Helps depends on HelpPanel existing, so this loop must come before it.
        foreach (PanelType type in Enum.GetValues(typeof(PanelType)))
            if (!panels.Exists(p => p.MyPanelType == type)) Panel(type);
        // The parts are passed in the order header, tap area, bar; the mainPanel clip reads them
        // by these indices.
        Guides(main.transform, new[] { header, tapArea, bar.gameObject }, grid, shopButton.gameObject);
        Helps();

        // Set last, after every panel, including the fill-ins, is in the list.
        nav.allPanels = panels.ToArray();
        CommonLate();
    }

    // The board: tile0..tileN (one per saved tile state) in rows of five on the tiles layer GrideManager
    // casts at. The "GrideAnimation" clip's time N (level N-1) shows the first 5 + N tiles.
    static GrideManager Board()
    {
        // The board has one tile per entry in the default data's tile-state list, so tile indices
        // line up with the saved tile states.
        int count = SimpleJSON.JSON.Parse(Data("playerGameInfo.json"))["playerGameInfo"]["grideTileState"].Count;
        var grid = Add<GrideManager>("Board");
        // Only tiles are hit by the board's raycast: bit 8, which is 256.
        grid.raycastMask = 1 << TileLayer;
        for (int i = 0; i < count; i++)
        {
            var g = Go("tile" + i, grid.transform);
            g.layer = TileLayer;
            // Columns are centred on x = 0 and rows run down from y = 2.2. For example, tile 7 is
            // column 2 and row 1: x = (2 − 2) × 1.05 = 0 and y = 2.2 − 1.05 = 1.15.
            g.transform.localPosition = new Vector3((i % Columns - (Columns - 1) / 2f) * TileStep, 2.2f - i / Columns * TileStep, 0);
            var tile = g.AddComponent<TileClass>();
            tile.index = i;
            // The coordinate is (column, row), from the same index arithmetic as the position.
            tile.cordinate = new Vector2(i % Columns, i / Columns);
            tile.tile = g.transform;
            tile.spriteRenderer = g.AddComponent<SpriteRenderer>();
            tile.spriteRenderer.sprite = Spr("tile");
            g.AddComponent<BoxCollider2D>();
            // The border starts inactive.
            tile.boarder = Go("border", g.transform, false);
            tile.boarder.AddComponent<SpriteRenderer>().sprite = Spr("tile_border");
            grid.grid.Add(tile);
        }
        Clip(grid.gameObject, "GrideAnimation", time =>
        {
            // Clip time 3 shows tiles 0..7 (i < 8); a fractional time is truncated first.
            for (int i = 0; i < count; i++) grid.grid[i].gameObject.SetActive(i < 5 + (int)time);
        });
        grid.gameObject.AddComponent<GrideAnimatorController>();
        return grid;
    }

    // The piece prefab (Eleman on the pieces layer, over the tiles) and the box spawner.
    static void MakeSpawner()
    {
        // The piece lives under prefabs as a template; BoxSpawner instantiates and activates
        // copies of it.
        var piece = Go("piece", prefabs);
        piece.layer = PieceLayer;
        var eleman = piece.AddComponent<Eleman>();
        eleman.spriteRenderer = piece.AddComponent<SpriteRenderer>();
        piece.AddComponent<BoxCollider2D>();
        // The coin text starts hidden; Eleman shows it only while a coin amount pops up.
        eleman.coinText = Add<TextMesh>("coinText", piece.transform, false);
        var spawner = Add<BoxSpawner>("BoxSpawner");
        spawner.elemanPrefab = piece;
        // Five sprites, one for each of normal_0..normal_4, the indices ReturnBoxSprite reads.
        spawner.normalBoxSprites = Sprs("box_normal_", 5);
        spawner.awardBoxSprite = Spr("box_award");
        spawner.shoppingBoxSprite = Spr("box_shopping");
    }

    // An Animation with one clip; the stand-in calls onTime each time the clip's time is set.
    static Animation Clip(GameObject g, string name, Action<float> onTime)
    {
        var anim = g.AddComponent<Animation>();
        // The clip's name doubles as its state name in the Animation.
        anim.AddClip(new AnimationClip { name = name, onTime = onTime }, name);
        return anim;
    }

    static achiments[] Achivements() => Array.FindAll((achiments[])Enum.GetValues(typeof(achiments)), a => a != achiments.none && a != achiments.NONE);

    // A panel PanelNavigator switches: named by its PanelType, inactive, with a close button.
    static GameObject Panel(PanelType type)
    {
        // The panel is an inactive object named by its type, with its PanelID added to panels. The
        // close button shuts every panel through the navigator.
        var g = Go(type.ToString(), panelRoot, false);
        g.AddComponent<PanelID>().MyPanelType = type;
        panels.Add(g.GetComponent<PanelID>());
        Btn(g.transform, "closeButton", nav.DeactiveAllPanels);
        return g;
    }

    static void AchivementsPanel()
    {
        var panel = Panel(PanelType.AchivmentPanel).AddComponent<AchivmentPanel>();
        panel.conterntParent = Go("achievementList", panel.transform).transform;
        panel.AllAchivmentsEnums = Achivements();
        // A row template; the achievement panel copies it per entry of AllAchivmentsEnums.
        var row = Img(prefabs, "achievementRow").gameObject.AddComponent<AchivementButton>();
        var r = row.transform;
        row.MedalImage = Img(r, "medal");
        row.achivementNickName = LTxt(r, "name");
        row.achivmentTarget = LTxt(r, "target");
        row.slider = Add<Slider>("progress", r);
        row.sliderProcessText = LTxt(r, "progressText");
        row.awardButton = Btn(r, "claimButton", row.ClameAward).gameObject;
        row.awardText = LTxt(row.awardButton.transform, "award");
        row.lockButton = Btn(r, "lockedButton", null).gameObject;
        row.awardInLockText = LTxt(row.lockButton.transform, "award");
        row.Medals = Sprs("medal_", 3);
        // Three level toggles and three medals, one for each achivLevel index 0..2.
        row.Toggles = new[] { Tgl(r, "level0"), Tgl(r, "level1"), Tgl(r, "level2") };
        panel.achivmentButton = row.gameObject;
    }

    // Groups: the leaderboard, top groups and my group tabs; my group searches, creates, joins and
    // leaves groups and asks for, gives and receives help.
    static void GroupsPanel(GameObject groupBadge)
    {
        var panel = Panel(PanelType.GroupsPanel).AddComponent<GroupsPanel>();
        var t = panel.transform;
        var tabs = Add<ToggleGroup>("tabs", t);
        // The three tabs share one toggle group, and any change calls ActiveThisParent. AllToggles
        // keeps the order leaderboard, top groups, my group.
        panel.AllToggles = Array.ConvertAll(new[] { "leaderboardTab", "topGroupsTab", "myGroupTab" }, n => Tgl(tabs.transform, n, tabs, _ => panel.ActiveThisParent()));

        var board = Add<LeaderBoard>("leaderboard", t, false);
        panel.leadeboardObject = board.gameObject;
        board.conterntParent = Go("scoreList", board.transform).transform;
        // The gap row the leaderboard uses between score rows.
        board.LeaderBoardGap = Txt(prefabs, "gap", "...").gameObject;
        var score = Img(prefabs, "scoreRow").gameObject.AddComponent<TopScoreMember>();
        score.background = score.GetComponent<Image>();
        score.myColor = new Color32(255, 220, 90, 255);
        score.orderNumber = Txt(score.transform, "rank");
        score.avatar = Img(score.transform, "avatar");
        score.nickname = LTxt(score.transform, "nickname");
        score.bestEleman = Img(score.transform, "bestCar");
        score.score = LTxt(score.transform, "coins");
        board.LeaderBoardObjects = score.gameObject;
        panel.topGroupsObject = Go("topGroups", t, false);

        var my = Add<MyGroup>("myGroup", t, false);
        panel.myGroupsObject = my.gameObject;
        my.myGroupButton = groupBadge;
        // The assignment inside the expression stores the panel and then uses its transform.
        var search = (my.SearchCreatePanel = Go("searchCreatePanel", my.transform, false)).transform;
        my.searchfield = Field(search, "groupSearchField");
        Btn(search, "searchGroupButton", () => my.CallSearchGroup(my.searchfield));
        var groupName = Field(search, "groupNameField");
        var icons = Add<ToggleGroup>("groupIcons", search);
        // There is one icon toggle per group icon sprite; each holds a background with a checkmark
        // nested inside it.
        my.groupToggles = new Toggle[content.groupIcons.Length];
        for (int i = 0; i < my.groupToggles.Length; i++)
            Img(Img((my.groupToggles[i] = Tgl(icons.transform, "groupIcon" + i, icons)).transform, "background").transform, "checkmark");
        // The lambda reads groupName at the time of the click, not at build time.
        Btn(search, "createGroupButton", () => my.CallCreateGroup(groupName));

        var mine = (my.myGroupPanel = Go("myGroupPanel", my.transform, false)).transform;
        my.myGroupIcon = Img(mine, "groupImage");
        my.myGroupName = LTxt(mine, "groupName");
        my.myGroupMemberCount = LTxt(mine, "memberCount");
        my.myGroupCoins = LTxt(mine, "groupCoins");
        Btn(mine, "leaveGroupButton", my.CallLeaveMyGroups);
        var ask = (my.helpRequestParent = Go("helpRequest", mine, false)).AddComponent<MakeHelpList>();
        ask.selectedButton = Btn(ask.transform, "requestCarButton", ask.MakeScrollViewClicked).GetComponent<Image>();
        ask.ScrollView = Go("requestCarList", ask.transform, false).transform;
        // The list itself is the content parent, so request rows go straight into it.
        ask.conterntParent = ask.ScrollView;
        // No handler here; the request buttons are wired where they are copied.
        ask.requestEleman = Btn(prefabs, "requestCar", null).gameObject;
        Btn(ask.transform, "sendHelpRequestButton", ask.SendHelpRequest);
        var got = (my.helpRequestAccepted = Go("helpAccepted", mine, false)).transform;
        my.helpRequestAcceped_By = LTxt(got, "acceptedBy");
        my.helpRequestAccepted_Image = Img(got, "acceptedCar");
        Btn(got, "receiveCarButton", my.AddRecivedElemanToTable);
        my.helpRequestIsPending = Go("helpPending", mine, false);
        my.helpRequestPending_Image = Img(my.helpRequestIsPending.transform, "pendingCar");
        my.scrollContentParent = Go("groupList", my.transform).transform;

        var group = Img(prefabs, "groupRow").gameObject.AddComponent<GroupMember>();
        group.groupIcon = Img(group.transform, "icon");
        group.groupNameText = LTxt(group.transform, "name");
        group.memberCountText = LTxt(group.transform, "members");
        group.coinCountText = LTxt(group.transform, "coins");
        group.topElemanIcon = Img(group.transform, "bestCar");
        group.JoinButton = Btn(group.transform, "joinButton", group.JoinButtonClicked).gameObject;
        my.groupMember = group.gameObject;
        var member = Img(prefabs, "memberRow").gameObject.AddComponent<GroupPlayer>();
        member.avatar = Img(member.transform, "avatar");
        member.playerName = LTxt(member.transform, "name");
        member.playerCoin = LTxt(member.transform, "coins");
        member.RequestedEleman = Img(member.transform, "requestedCar");
        member.helpButton = Btn(member.transform, "acceptHelpButton", member.AceptHelpClicked).gameObject;
        my.groupPlayer = member.gameObject;
    }

    // The in-app shop (rows from the server's list, bought through Purchaser) and the test shop.
    static void InAppPanels()
    {
        var panel = Panel(PanelType.InAppPurchasePanel).AddComponent<InAppPurchasePanel>();
        panel.conterntParent = Go("inAppList", panel.transform).transform;
        var row = Img(prefabs, "inAppRow").gameObject.AddComponent<InAppButton>();
        row.icon = Img(row.transform, "icon");
        row.description = LTxt(row.transform, "description");
        row.targetValue = LTxt(row.transform, "value");
        row.priceInMarket = Txt(row.transform, "price");
        row.levelLock = Go("levelLock", row.transform, false);
        row.requerLevelText = Txt(row.levelLock.transform, "requiredLevel");
        row.buyButton = Btn(row.transform, "buyButton", row.BuyButtonClicked);
        panel.InAppButton = row.gameObject;
        var purchaser = Add<Purchaser>("Purchaser");
        // The purchaser's debug output goes to this text under its own object.
        purchaser.debugText = Add<Text>("debugText", purchaser.transform);

        var fake = Panel(PanelType.FakeShopPanel).AddComponent<fakeIAPShop>();
        var labels = new Text[5];
        for (int i = 1; i <= 4; i++)
        {
            // id copies i, so each lambda keeps its own pack number 1..4; the loop variable itself
            // is a single variable that ends at 5.
            int id = i;
            labels[i - 1] = Txt(Btn(fake.transform, "buyPack" + i, () => fake.buyPack(id)).transform, "count");
        }
        // The fifth label belongs to the fake box button, not a pack.
        labels[4] = Txt(Btn(fake.transform, "fakeBoxBuyButton", fake.fakeBoxBuy).transform, "count");
        Btn(fake.transform, "fakeVideoButton", fake.fakeVideoWatch);
        fake.label1 = labels[0]; fake.label2 = labels[1]; fake.label3 = labels[2]; fake.label4 = labels[3]; fake.label5 = labels[4];
    }

    // Settings (sound, music, notifications, the language toggles, the way to reset), profile and reset game.
    static void SettingsPanels(GameSettings settings)
    {
        var t = Panel(PanelType.SettingsPanel).transform;
        settings.soundToggle = Tgl(t, "soundToggle", null, _ => settings.ChangeSoundFXState());
        settings.musicToggle = Tgl(t, "musicToggle", null, _ => settings.ChangeSoundMusictate());
        settings.localNotificationToggle = Tgl(t, "notificationToggle", null, _ => settings.ChangeLocalNotificationState());
        var languages = Add<ToggleGroup>("languages", t);
        settings.languageToggles = new Toggle[5];
        for (int i = 0; i < 5; i++)
        {
            int index = i;  // as in GameSettings.SetLanguage(int): english, chinese, french, spanish, persian
            // SetLanguage runs only when a toggle turns on, so the group switching the old choice
            // off does not call it again.
            settings.languageToggles[i] = Tgl(languages.transform, "languageToggle" + i, languages, on => { if (on) settings.SetLanguage(index); });
        }
        Btn(t, "resetGameMenuButton", () => nav.ShowThisPanel(PanelType.ResetGamePanel));

        var profile = Panel(PanelType.ProfilePanel).AddComponent<ProfilePanel>();
        // t is reused for the profile panel from here on.
        t = profile.transform;
        profile.profileImage = Img(t, "profileImage");
        profile.nickNameText = LTxt(t, "nickname");
        profile.selectedLanguage = Txt(t, "language");
        profile.usernameField = Field(t, "profileNameField");
        profile.avatarToggleGroup = Add<ToggleGroup>("avatarGroup", t);
        // The profile's avatar toggles share the group stored on the profile.
        profile.AllAvatarsToggles = AvatarToggles(Go("avatars", t).transform, profile.avatarToggleGroup);
        Btn(t, "saveProfileButton", profile.CallChangeProfileNickNameAndAvatar);
        Btn(t, "logoutButton", profile.ExitAccountFinal);

        var reset = Panel(PanelType.ResetGamePanel).AddComponent<ResetGamePanel>();
        Btn(reset.transform, "resetGameButton", reset.ResetGame);
    }

    // The panels the game opens by itself, the exit panel and the manager message.
    static void OtherPanels(Transform coinIcon)
    {
        Txt(Panel(PanelType.levelUp).transform, "levelUpText", "", GameText.level_up);
        Txt(Panel(PanelType.NotEnoghSpace).transform, "message", "", GameText.board_full);
        Txt(Panel(PanelType.YouHaveNotThisElemanToHelp).transform, "message", "", GameText.no_car_to_give);
        Btn(Panel(PanelType.ExitPanel).transform, "quitButton", app.Quit);

        var bg = Panel(PanelType.BGCoinPanel).AddComponent<BGCoinPanel>();
        // The double offer starts shown and the doubled result hidden.
        bg.DoubleItParent = Go("doubleOffer", bg.transform);
        bg.DoubleItText = LTxt(bg.DoubleItParent.transform, "coins");
        bg.DoubleItTextToThis = LTxt(bg.DoubleItParent.transform, "doubledCoins");
        Btn(bg.DoubleItParent.transform, "doubleCoinsButton", bg.UpgradeButttonClicked);
        bg.DoubledParent = Go("doubled", bg.transform, false);
        bg.DoubledText = LTxt(bg.DoubledParent.transform, "coins");

        var found = Panel(PanelType.NewElemanDiscovered).AddComponent<NewDiscoverPanel>();
        // The panel object itself is the discover panel's parent.
        found.parent = found.gameObject;
        found.text = Txt(found.transform, "title", "", GameText.new_car);
        found.image = Img(found.transform, "newCarImage");
        found.newElemanLevel = LTxt(found.transform, "newCarName");

        var message = Add<ManagerMasssage>("ManagerMessage", canvas);
        // The message's parent is its navigator panel, built here through Panel.
        var m = (message.parent = Panel(PanelType.ManagerMessagePanel)).transform;
        message.TextParent = Go("messageTextPanel", m, false);
        message.Message = Txt(message.TextParent.transform, "messageText");
        message.ImageParent = Go("messageImagePanel", m, false);
        message.onlineImage = Add<OnlineImage>("onlineImage", message.ImageParent.transform);
        message.onlineImage.image = Img(message.onlineImage.transform, "image");
        message.onlineImage.loading = Go("imageLoading", message.onlineImage.transform, false);
        message.VideoParent = Go("messageVideoPanel", m, false);
        message.ShowVodeoButton = Btn(message.VideoParent.transform, "playVideoButton", message.PlayVideoClicked).gameObject;
        message.LinkButton = Btn(m, "openLinkButton", message.OpenSiteClicked).gameObject;
        // Marking the message as watched comes before every panel is closed.
        Btn(m, "messageWatchedButton", () => { message.currentMessageWatched(); nav.DeactiveAllPanels(); });

        var fx = Add<ParticleEffectRunner>("Effects");
        // Each effect is a template with sprite fx_NAME and a one-second auto-hide timer.
        GameObject Effect(string name)
        {
            var g = Go(name, prefabs);
            g.AddComponent<SpriteRenderer>().sprite = Spr("fx_" + name);
            g.AddComponent<autoHideObject>().diactiveTimer = 1;
            return g;
        }
        fx.explosion = Effect("explosion");
        fx.BoxBroke = Effect("boxBroke");
        fx.Merge = Effect("merge");
        fx.OpenRandomBox = Effect("openRandomBox");
        fx.starTrialParent = Go("starTrail", fx.transform).transform;
        // Six inactive stars, each with its own ReachTarget, make up the trail.
        for (int i = 0; i < 6; i++)
        {
            var star = Go("star" + i, fx.starTrialParent, false);
            star.AddComponent<SpriteRenderer>().sprite = Spr("star");
            star.AddComponent<ReachTarget>();
        }
        fx.StarTrialTarget = coinIcon;
        fx.starTrialSpeed = 3;
    }

    // The first-run tutorial: guide0..guide6 (steps 0-4 show their own, steps 6 and 7 guide5 and guide6; guide0's
    // button goes on to step 1), the hand hint, and the "mainPanel" clip whose time shows the main panel's parts:
    // tap area from 4, header from 5, bar at 7.
    static void Guides(Transform main, GameObject[] parts, GrideManager grid, GameObject shopButton)
    {
        var anim = Clip(main.gameObject, "mainPanel", time =>
        {
            // With the parts in the order header, tap area, bar: at time 4 only the tap area
            // shows, at 5 the header is added, and from 7 on the bar too.
            parts[1].SetActive(time >= 4);
            parts[0].SetActive(time >= 5);
            parts[2].SetActive(time >= 7);
        });
        var guide = Add<GuidClass>("Guide", canvas);
        guide.mainPanelAnimation = anim;
        // Seven guides, all inactive until GuidClass shows them.
        guide.AllGuids = new GameObject[7];
        for (int i = 0; i < 7; i++) guide.AllGuids[i] = Go("guide" + i, guide.transform, false);
        // guide0's button moves the tutorial on to step 1.
        Btn(guide.AllGuids[0].transform, "guideNextButton", () => guide.OnGuidAction((int)GuidIndex.openBoxGuidMessage));
        guide.handTapGuid = Go("hand");
        guide.handTapGuid.transform.position = new Vector3(0.5f, -4.4f, -1);
        guide.handTapGuid.AddComponent<SpriteRenderer>().sprite = Spr("hand");
        guide.handTapGuid.AddComponent<HandTapGuid>();
        // The open-box and merge steps point at the first two board tiles.
        guide.firstTile = grid.grid[0];
        guide.secoundTile = grid.grid[1];
        guide.CarshopButton = shopButton;
    }

    // The helps of levels 1..HelpLevels: each a three-step animated panel with next, previous, close and
    // a coin reward; the HelpPanel lists their buttons (usable once the level's help has come).
    static void Helps()
    {
        var system = Add<NewHelpSystem>("HelpSystem", canvas);
        // HelpPanel always exists at this point, because the fill-in loop in BuildMain runs first.
        var menu = panels.Find(p => p.MyPanelType == PanelType.HelpPanel).transform;
        system.helpList = new HelpAnimationController[HelpLevels];
        for (int level = 1; level <= HelpLevels; level++)
        {
            // Help n sits at index n − 1.
            var help = system.helpList[level - 1] = Add<HelpAnimationController>("help" + level, system.transform);
            var h = (help.holder = Go("helpPanel", help.transform, false)).transform;
            help.activeLevel = level;
            help.id = level.ToString();
            help.steps = 2;
            help.autoActiveDelay = 1;
            help.stepsIcons = new Image[3];
            help.stepsTexts = new GameObject[3];
            help.stepName = new string[3];
            for (int i = 0; i < 3; i++)
            {
                help.stepsIcons[i] = Img(h, "stepIcon" + i);
                // Only step0 starts visible; the names step0..step2 are the state names the
                // animator's onPlay compares against.
                help.stepsTexts[i] = Go(help.stepName[i] = "step" + i, h, i == 0);
            }
            // an animated help: playing a step's state shows that step's part and hides the others
            help.isAnimatedHelp = true;
            help.animator = help.gameObject.AddComponent<Animator>();
            // Playing a state shows only the step part whose object name equals it.
            help.animator.onPlay = state => { foreach (var step in help.stepsTexts) step.SetActive(step.name == state); };
            help.nextButton = Btn(h, "helpNextButton", help.nextStep).gameObject;
            help.previusButton = Btn(h, "helpPreviousButton", help.previusStep, false).gameObject;
            Btn(h, "helpCloseButton", () => { help.closeHelp(); help.holder.SetActive(false); });
            var reward = Btn(h, "helpRewardButton", null, false);
            // The handler is added after Btn with none; after a claim the reward button hides
            // itself.
            reward.onClick.AddListener(() => { help.calmReward(); reward.gameObject.SetActive(false); });
            Set(help, "rewardCalmButton", reward.gameObject);
            Set(help, "rewardText", Txt(reward.transform, "reward"));
            Set(help, "rewardImage", Img(reward.transform, "rewardIcon"));
            Set(help, "rewardIcon", Spr("coin"));
            Set(help, "rewardShowDelay", 1f);
            // The coin reward grows with the level: help 3 gives 300.
            Set(help, "rewardValue", 100.0 * level);
            Set(help, "haveReward", true);
            Set(help, "coinsReward", true);
            help.haveButton = true;
            // Each help's button goes in the HelpPanel's list, and its Image becomes the help's
            // Icon.
            help.button = Btn(menu, "help" + level + "Button", help.showHelpAgain).gameObject;
            help.Icon = help.button.GetComponent<Image>();
            help.aciveButton = Spr("help_on");
            help.deactiveButton = Spr("help_off");
        }
    }
}
