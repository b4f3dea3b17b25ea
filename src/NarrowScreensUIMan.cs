/*
 * Repositions and resizes the main menu and in-game UI once at startup for tall portrait screens.
 * It chooses a layout from the main camera's aspect ratio and records the choice in two static
 * flags. Screens with an aspect of 0.5 or more keep the scene layout and leave the flags as they
 * were.
 */
using UnityEngine;
using UnityEngine.UI;

public class NarrowScreensUIMan : MonoBehaviour
{
    public static bool UsingIPhoneX = false;
    public static bool UsingS8;

    #region Main menu
    [Header("Main menu")]
    // Center stuff
    [SerializeField] private RectTransform AntImage;
    [SerializeField] private RectTransform Glow;

    // Bottom stuff
    // -> Play Game button
    [SerializeField] private RectTransform PlayGameButton;
    // -> Preferences bar
    [SerializeField] private RectTransform SettingsButton;
    [SerializeField] private RectTransform CalibrateButton;
    [SerializeField] private RectTransform HighScoreText;
    // -> ModeToggleButton
    [SerializeField] private RectTransform ToggleButton;
    #endregion

    #region In-game
    [Header("In-game")]
    // Top stuff
    // -> Pause button
    [SerializeField] private RectTransform PauseGameButton;
    // Center stuff
    [SerializeField] private RectTransform Indicator;
    [SerializeField] private RectTransform ScoreCaptions;
    [SerializeField] private RectTransform InGameScoreText;
    #endregion

    void Awake()
    {
        // aspect is width over height, so a value above 1 means landscape.
        if (Camera.main.aspect > 1)
            return;
        // The narrowest band is checked first: 1125x2436 gives about 0.462, below 0.475, so it
        // gets ResizeForIPhoneX, while 1440x2960 gives about 0.486, so it gets ResizeForS8.
        if (Camera.main.aspect < .475f)
        {
            UsingIPhoneX = true;
            UsingS8 = false;
            ResizeForIPhoneX();
        }
        else if (Camera.main.aspect < .50f)
        {
            UsingIPhoneX = false;
            UsingS8 = true;
            ResizeForS8();
        }
    }

    void ResizeForS8()
    {
        // Only the menu art and the play button change in this band; in-game elements keep their
        // scene layout.
        AntImage.sizeDelta = new Vector2(927.6f, 944.6f);
        Glow.sizeDelta = AntImage.sizeDelta;
        PlayGameButton.localPosition = new Vector3(0, -170.8f);
        PlayGameButton.sizeDelta = new Vector2(394.7f, 204);
    }

    void ResizeForIPhoneX()
    {
        ResizeMainMenu();
        ResizeInGame();
    }

    void ResizeMainMenu()
    {
        // Shift game container down
        AntImage.localPosition = new Vector3(0, -2);

        // Enlarge image
        AntImage.sizeDelta = new Vector2(864.6f, 954);
        // Glow copies AntImage after AntImage is set, so the two stay aligned; reordering would
        // copy the old values.
        Glow.localPosition = AntImage.localPosition;
        Glow.sizeDelta = AntImage.sizeDelta;

        // Shift play game button down and resize it
        PlayGameButton.localPosition = new Vector3(0, -219.4f);
        PlayGameButton.sizeDelta = new Vector2(371.4f, 187.2f);

        // Shift settings buttons down
        SettingsButton.anchoredPosition = new Vector2(-84.9f, -196);
        // anchoredPosition is relative to each element's anchors, unlike the localPosition used
        // for centred items.
        CalibrateButton.anchoredPosition = new Vector2(-214, -196);
        ToggleButton.localPosition = new Vector3(0, -459);
        HighScoreText.anchoredPosition = new Vector2(150, -166.2f);
        HighScoreText.sizeDelta = new Vector2(258.2f, 59.6f);
        HighScoreText.gameObject.GetComponent<Text>().fontSize = 42;
    }

    void ResizeInGame()
    {
        // Pause button
        PauseGameButton.anchoredPosition = new Vector3(75, -131);

        // Everything center - down
        Indicator.anchoredPosition = new Vector3(0, -240);
        ScoreCaptions.localPosition = new Vector3(0, -50);
        InGameScoreText.anchoredPosition = new Vector2(-107.3f, -122);
    }
}
