using HitDetection;
using PlayerLogic;
using Shaders;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// What the player's hits, health and death reach: a hit receiver on the player's hurtbox, the
/// camera's blood border, the HUD's health bar and the game-over screen.
/// </summary>
public static partial class PlayerRig
{
    /// <summary>
    /// The player's body collider as a HitReceiver of its Hurtbox, the hit receiver's grunt, and
    /// the scene's SoundBridge with a blank SfxGroup in each slot.
    /// </summary>
    public static HitReceiver Body(Player player)
    {
        Host.Set(player.GetComponent<PlayerHitReceiver>(), "gruntSfx", ScriptableObject.CreateInstance<SfxGroup>());
        if (!SoundBridge.Exists)
        {
            Host.Build("SoundBridge", go =>
            {
                var bridge = go.AddComponent<SoundBridge>();
                foreach (var field in typeof(SoundBridge).GetFields())
                {
                    if (field.FieldType == typeof(SfxGroup))
                    {
                        field.SetValue(bridge, ScriptableObject.CreateInstance<SfxGroup>());
                    }
                }
            });
        }
        return Host.Build("HitReceiver", go =>
        {
            go.AddComponent<CapsuleCollider>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<HitReceiver>();
        }, player.transform).GetComponent<HitReceiver>();
    }

    /// <summary>The blood border image effect on the player's camera.</summary>
    public static BloodBorder BloodBorder()
    {
        return Host.Build("BloodBorder", go => Host.Add<BloodBorder>(go, ("mat", new Material((Shader)null))), Player.PlayerCam.transform)
            .GetComponent<BloodBorder>();
    }

    /// <summary>A ProgressBar with its fill image, animator and canvas group.</summary>
    public static ProgressBar Bar(GameObject parent, string name)
    {
        GameObject bar = Host.Child(parent, name, typeof(RectTransform), typeof(Animator), typeof(CanvasGroup));
        Image image = Host.Child(bar, "Fill", typeof(Image)).GetComponent<Image>();
        image.fillAmount = 1f;
        return Host.Add<ProgressBar>(bar, ("barImage", image));
    }

    /// <summary>The HUD's PlayerProgressBars: health and guard bars, the invincibility indicator.</summary>
    public static PlayerProgressBars Bars()
    {
        return Host.Build("PlayerProgressBars", go =>
        {
            GameObject radial = Host.Child(go, "InvincibilityRadial", typeof(Image));
            Host.Add<PlayerProgressBars>(go,
                ("healthProgressBar", Bar(go, "HealthBar")),
                ("guardProgressBar", Bar(go, "GuardBar")),
                ("invincibilityIndicator", Host.Child(go, "InvincibilityIndicator")),
                ("invincibilityRadial", radial.GetComponent<Image>()),
                ("invincibilityRadialMinMix", new Vector2(0f, 1f)));
        }).GetComponent<PlayerProgressBars>();
    }

    /// <summary>
    /// The game-over screen: its texts, level-up bar, hidden canvas root, one music track, and the
    /// selectable group with its four buttons (New Game, End Game, Stats, Progress).
    /// </summary>
    public static GameOverUI GameOver()
    {
        // The quests the screen stores come from the scene's QuestController.
        Single<Quests.QuestController>();
        return Host.Build("GameOverUI", go =>
        {
            TextMeshProUGUI Text(string n) => Host.Child(go, n, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            GameObject canvasRoot = Host.Child(go, "CanvasRoot", typeof(Canvas));
            canvasRoot.SetActive(false);
            GameObject buttons = Host.Child(canvasRoot, "Buttons");
            MortalSelectable Choice(string n) => Host.Child(buttons, n, typeof(Button), typeof(MortalSelectable)).GetComponent<MortalSelectable>();
            MortalSelectable newGame = Choice("NewGame"), endGame = Choice("EndGame"), statsButton = Choice("Stats"), progress = Choice("Progress");
            var group = Host.Add<GameOverSelectableGroup>(buttons,
                ("backInputActionReference", InputActionReference.Create(Global.GameInput.FindAction("UI/CloseMenu", true))),
                ("statsSelectable", statsButton),
                ("progressSelectable", progress),
                ("deathScreenCanvas", canvasRoot.GetComponent<Canvas>()));
            // The buttons' persistent OnClick listeners.
            newGame.GetComponent<Button>().onClick.AddListener(group.NewGameButton);
            endGame.GetComponent<Button>().onClick.AddListener(group.EndGameButton);
            statsButton.GetComponent<Button>().onClick.AddListener(group.StatsButton);
            progress.GetComponent<Button>().onClick.AddListener(group.ProgressButton);
            Host.Add<GameOverUI>(go,
                ("headerText", Text("Header")),
                ("stats", Text("Stats")),
                ("newGameText", Text("NewGameText")),
                ("levelUpText", Text("LevelUpText")),
                ("levelUpNotifyText", Text("LevelUpNotify")),
                ("colorPaletteUnlock", Text("ColorPaletteUnlock")),
                ("levelUpIcon", Host.Child(go, "LevelUpIcon", typeof(Image)).GetComponent<Image>()),
                ("levelUpNewGame", Host.Child(go, "LevelUpNewGame", typeof(Image)).GetComponent<Image>()),
                ("levelUpProgressBar", Bar(go, "LevelUpBar")),
                ("canvasRoot", canvasRoot),
                ("gameOverMusicTracks", new[] { ScriptableObject.CreateInstance<Track>() }),
                ("GameOverSelectableGroup", group));
        }).GetComponent<GameOverUI>();
    }
}
