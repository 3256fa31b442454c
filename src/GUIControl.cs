/*
 * Runs the whole on-screen interface of a dice roller in immediate-mode GUI. Awake sizes every
 * rectangle from the screen height and loads saved settings. OnGUI then draws whichever screen the
 * integer State selects, and Update maps Escape to closing the current screen or quitting. Opening
 * settings or dice info sets Time.timeScale to 0, and closing restores the value captured in
 * Start. Both color windows share hSliderValue, satValue and selectedCol: ToggleColorWindow copies
 * the dice or background pair in on opening and copies the result back on closing, and closing
 * settings saves to PlayerPrefs and broadcasts to the "Dices" object.
 */
using UnityEngine;


public class GUIControl : MonoBehaviour {

    /// <summary>
    /// Indices into Rects. rCount must stay one above the highest index. Some of these values are
    /// also reused as window IDs.
    /// </summary>
    private const int rScreenSize = 0;
    
    private const int rSettingsDlg = 1;
	private const int rQuitDlg = 2;
	private const int rButton = 3;
	private const int rDialogHeader = 4;
	private const int rLabel = 5;
	private const int rDiceCountTxt = 6;
	private const int rPlusBtn = 7;
    private const int rSlider = 8;
    private const int rSettingsBtn = 9;
    private const int rColorBox = 10;
    private const int rRollBtn = 11;
    /// <summary>
    /// rDiceColorDlg and rBgColorDlg serve as window IDs in OnGUI, and DoColorChange tests the ID
    /// to pick its title; Awake never fills their Rects slots.
    /// </summary>
    private const int rDiceColorDlg = 12;
    private const int rBgColorDlg = 13;
    private const int rDiceInfo = 14;
    private const int rCount = 15;

    /// <summary>
    /// State holds these as plain ints, so every switch on State casts each case back from this
    /// enum.
    /// </summary>
    private enum GUIStates
    {
        Normal,
        Settings,
        DiceColor,
        BackgroundColor,
        Quit,
        DiceInfo
    }

    /// <summary>
    /// Awake overwrites this with Screen.height / 480 * 32, clamped to 44..60.
    /// </summary>
    public float closeSize = 60.0f;
    /// <summary>
    /// Awake replaces this with 0, 90 or 119 depending on screen height, and every layout height
    /// subtracts it.
    /// </summary>
    public float adAreaHeight = 80.0f;
    
    /**
     * GUI Closing button X position
     */
    public float closeX;
    /**
     * GUI Closing button Y position
     */
    public float closeY;

    /// <summary>
    /// DoDiceInfo indexes this by die value minus one, so it needs at least six textures, for faces
    /// 1 to 6.
    /// </summary>
    public Texture2D[] Numbers;

    /**
     * State machine
     */
    public int State = (int)GUIStates.Normal;

    /**
     * Screen rects GUI drawing
     */
    public Rect[] Rects;


    /**
     * Style to draw selected color in color picker dialog window.
     */
    private GUIStyle colorStyle;

    /**
     * Texture contains all colors. Used by the color slider in color picker dialog.
     */
    public Texture2D colorPicker;

    /**
     * GUI Skin declaration. Defined in the inspector.
     */
    public GUISkin skin;

    /**
     * Small line GUI part. Defined in the inspector.
     */
    public Rect LineSmall;

    /**
     * Default dice prefab. Defined in the inspector.
     */
	public GameObject dicePrefab;

	public int ImageWidth = 100;
	public int ImageHeight = 100;
    /// <summary>
    /// Screen.height is divided by this for the window and header fonts, and by fontRatio + 6 and +
    /// 4 for buttons and labels.
    /// </summary>
    public int fontRatio = 12;
    /// <summary>
    /// Gap kept around the settings button and between it and the roll button.
    /// </summary>
    public int margin = 10;

	/**
     * Current dice count value. Used in a settings dialog
     */
	private int dcount = 2;
	
	/**
	 * Slider value
	 */
	public float hSliderValue = 20.0f;
	/// <summary>
	/// Working saturation offset in -1..1 for whichever color window is open; it is added to every
	/// channel of the picked hue.
	/// </summary>
	private float satValue = 0.2f;

	/// <summary>
	/// Saved slider and saturation for the dice color; copied into the working values when that
	/// window opens and back when it closes.
	/// </summary>
	private float diceSliderValue = 20.0f;
	private float diceSatValue = 0.2f;

	/// <summary>
	/// Same pair kept for the background color.
	/// </summary>
	private float bgSliderValue = 20.0f;
	private float bgSatValue = 0.2f;

	
    /**
     * Time scale value. Used to restore time scale after switching between states.
     */
    private float tS;
	/// <summary>
	/// Persisted as the presence or absence of the "Sounds" key, not as a stored value.
	/// </summary>
	private bool sounds;
	
	public float fixedValue = 0;
	
	/**
	 * Last colof after changing slider lever value
	 */
	public Color lastSetColor;
	/**
	 * Selected color after setup brightness level
	 */
	public Color selectedCol;
	/// <summary>
	/// Dice color as last loaded or broadcast; SavePlayerPrefs sends OnChangeColor only when
	/// diceColor differs from it.
	/// </summary>
	private Color playerPrefsColor;
    /// <summary>
    /// 1x1 texture repainted on every DoColorChange call with selectedCol to show the result
    /// swatch.
    /// </summary>
    private Texture2D styleTexture;
	/// <summary>
	/// Horizontal gradient with one pixel per pixel of slider width, used as the saturation
	/// slider's track; rebuilt whenever the hue slider moves.
	/// </summary>
	private Texture2D saturationTexture;

	private GUIStyle saturationStyle;
    
    /**
     * Roll button style.
     */
    private GUIStyle rollBtnStyle;
    
    /**
     * For settings dialog - shadow
     */
    private GUIStyle shadowLabel;
    
    /**
     * Settings button style
     */
    private GUIStyle settingsBtnStyle;

    /**
     * For settings dialog - shadow
     */    
    private GUIStyle shadowHeader;
    
    /**
     * Dice color and background color stores inside PlayerPrefs
     */
    private Color diceColor;
    /**
     * Dice texture with selected dice color
     */
	private Texture2D diceTexture;
    private Color bgColor;
    /**
     * Background texture with selected dim color
     */
	private Texture2D bgTexture;    
    private GUIStyle diceInfoBtnStyle;
    /// <summary>
    /// Set by OnDiceInfoReady and cleared when a roll starts, so the info button shows only once
    /// results have arrived.
    /// </summary>
    private bool showDiceInfoBtn;
    /// <summary>
    /// Sorted copy of the latest results, sized in Awake; entries outside 1..6 are skipped when
    /// drawn.
    /// </summary>
    public int[] diceValues;
    private int diceTotalSum;

    /// <summary>
    /// Builds every layout rectangle once from the screen size, so a later change in resolution is
    /// not picked up.
    /// </summary>
    void Awake()
	{
        // Height 320 or less gets no ad area, up to 480 gets 90, and anything taller gets 119.
        if (Screen.height <= 320)
        {
            adAreaHeight = 0;
        }
        else if (Screen.height <= 480)
        {
            adAreaHeight = 75 + 15;
        }
        else
        {
            adAreaHeight = 90 + 15 + 14;
        }
        // For example, a height of 1080 gives 72, which is clamped to 60, and 480 gives 32, which
        // is raised to 44.
        closeSize = Screen.height / 480.0f * 32.0f;
        if (closeSize > 60.0f)
        {
            closeSize = 60.0f;
        }
        if (closeSize < 44.0f)
        {
            closeSize = 44.0f;
        }
        diceValues = new int[Dices.MAXNUMBEROFDICES];
        showDiceInfoBtn = false;
        diceTexture = new Texture2D(1, 1);
        bgTexture = new Texture2D(1, 1);
        
        State = (int)GUIStates.Normal;

        // Has to run after the two 1x1 textures are created above, because loading paints them.
        LoadPlayerPrefs();

        rollBtnStyle = new GUIStyle();
        
        // Integer division, so at a height of 720 with ratio 12 the window font is 60, buttons 40
        // and labels 45.
        skin.window.fontSize = Screen.height / fontRatio;
        skin.button.fontSize = Screen.height / (fontRatio + 6);
        skin.label.fontSize = Screen.height / (fontRatio + 4);
        skin.GetStyle("DialogHeader").fontSize = Screen.height / fontRatio;
        
        // Shadow copies are drawn 2 pixels down and right, in black, beneath each real label.
        shadowLabel = new GUIStyle(skin.label);
        shadowLabel.normal.textColor = Color.black;
        
        shadowHeader = new GUIStyle(skin.GetStyle("DialogHeader"));
        shadowHeader.normal.textColor = Color.black;

        //
		// Set rects
		//
        Rects = new Rect[rCount];
		Rects[rScreenSize].Set(	0, 
								0, 
								Screen.width, 
								Screen.height);

        GUIStyle win = skin.window;
        // With empty text, GetGUIStyleRect returns the max sizes minus the style margins, so the
        // dialog fills the screen above the ad area.
        Rects[rSettingsDlg] = IxdanoUtility.GetGUIStyleRect(win, string.Empty, Rects[rScreenSize].width, Rects[rScreenSize].height - adAreaHeight);

        // Sized to fit "Back"; every settings button and both color swatches reuse this rect, each
        // setting y before drawing.
        Rects[rButton] = IxdanoUtility.GetGUIStyleRect(skin.button, "Back");
        Rects[rButton].x += win.padding.left;

        Rects[rDialogHeader] = IxdanoUtility.GetGUIStyleRect(skin.GetStyle("DialogHeader"), "Settings");
        // Assigned rather than added, so the header style's own margin is dropped and the header
        // sits at the window padding.
        Rects[rDialogHeader].x = win.padding.left;
        Rects[rDialogHeader].y = win.padding.top;
        Rects[rDialogHeader].width = Rects[rSettingsDlg].width - win.padding.left - win.padding.right;

        // Sized to text height, then widened to the window interior; its y is reassigned for each
        // row during drawing.
        Rects[rLabel] = IxdanoUtility.GetGUIStyleRect(skin.label, "Use Accelator");
        Rects[rLabel].x += win.padding.left;
        Rects[rLabel].width = Rects[rSettingsDlg].width - win.padding.left - win.padding.right;

        // Sized to fit a three-character sample, then placed just right of the minus button.
        Rects[rDiceCountTxt] = IxdanoUtility.GetGUIStyleRect(skin.label, "986");
        Rects[rDiceCountTxt].x += Rects[rButton].width + skin.button.margin.right + win.padding.left;

        // Copies the button size and moves right of the count text, giving the row minus, count,
        // plus.
        Rects[rPlusBtn] = Rects[rButton];
		Rects[rPlusBtn].x = Rects[rDiceCountTxt].x + Rects[rDiceCountTxt].width + skin.label.margin.right;

        settingsBtnStyle = skin.GetStyle("SettingsBtn");
        // The background texture is scaled by Screen.height / 1280, so a 128-pixel image becomes
        // 72 pixels at a height of 720; anything under 44 becomes a 44x44 square at y 2.
        Rects[rSettingsBtn].height = settingsBtnStyle.normal.background.height * (Screen.height / 1280f);
        Rects[rSettingsBtn].width = settingsBtnStyle.normal.background.width * (Screen.height / 1280f);
        Rects[rSettingsBtn].y = margin;
        if (Rects[rSettingsBtn].height < 44)
        {
            Rects[rSettingsBtn].height = 44.0f;
            Rects[rSettingsBtn].width = 44.0f;
            Rects[rSettingsBtn].y = 2;
        }
        // Right-aligned after any clamp, so the width actually in use sets x.
        Rects[rSettingsBtn].x = Screen.width - Rects[rSettingsBtn].width - margin;

        diceInfoBtnStyle = skin.GetStyle("DiceInfoBtn");
        // Same scaling and 44-pixel floor as the settings button, placed at the style's top-left
        // margin; the clamp changes y but not x.
        Rects[rDiceInfo].height = diceInfoBtnStyle.normal.background.height * (Screen.height / 1280f);
        Rects[rDiceInfo].width = diceInfoBtnStyle.normal.background.width * (Screen.height / 1280f);
        Rects[rDiceInfo].x = diceInfoBtnStyle.margin.left;
        Rects[rDiceInfo].y = diceInfoBtnStyle.margin.top;
        if (Rects[rDiceInfo].height < 44)
        {
            Rects[rDiceInfo].height = 44.0f;
            Rects[rDiceInfo].width = 44.0f;
            Rects[rDiceInfo].y = 2;
        }

        // Spans the window interior; its height is then overridden below by screen size.
        Rects[rSlider] = IxdanoUtility.GetGUIStyleRect(skin.horizontalSlider, string.Empty, Rects[rSettingsDlg].width - win.padding.left - win.padding.right, 64);
        Rects[rSlider].x = win.padding.right;
        // Taller screens get a 64-pixel slider and a 128-pixel result swatch and show
        // DiceDomeGUIText; smaller ones hide it and use 32 for both.
        if (Screen.height > 480)
        {
            Rects[rSlider].height = 64;
            Rects[rColorBox].height = 128;

            GameObject txt = GameObject.Find("DiceDomeGUIText");
            if (txt)
            {
                txt.SetActive(true);
            }
        }
        else
        {
            GameObject txt = GameObject.Find("DiceDomeGUIText");
            if (txt)
            {
                txt.SetActive(false);
            }
            Rects[rSlider].height = 32;
            Rects[rColorBox].height = 32;
        }
		
		
        Rects[rColorBox].width = Rects[rSettingsDlg].width - win.padding.left - win.padding.right;
        Rects[rColorBox].x = win.padding.right;
        
        /////////////////////////////////////////////
        // Main screen
        /////////////////////////////////////////////

        Rects[rRollBtn].height = Screen.height - adAreaHeight - Rects[rSettingsBtn].y - 2 * margin - Rects[rSettingsBtn].height;
        Rects[rRollBtn].width = Screen.width * 0.9f;
        Rects[rRollBtn].x = Screen.width * 0.05f;
        // The roll button fills the space between the settings button and the ad area, for example
        // 720 - 119 - 10 - 20 - 72 = 499 with a 72-pixel button at y 10, and it is 90% of the
        // width, centered.
        Rects[rRollBtn].y = Rects[rSettingsBtn].y + margin + Rects[rSettingsBtn].height;
        // Moves down 20 and shrinks by 20, so its bottom edge stays put.
        if (Screen.height <= 480)
        {
            Rects[rRollBtn].y += 20;
            Rects[rRollBtn].height -= 20;
        }

		styleTexture = new Texture2D(1,1);
		styleTexture.SetPixel(0,0,selectedCol);
		styleTexture.Apply();
		
		colorStyle = new GUIStyle();
		colorStyle.normal.background = styleTexture;

        //////////////////////////////////////////////
        // Setting saturation slider
        /////////////////////////////////////////////

        float i = 0.0f;
        // The step makes the gray ramp run from 0 to just under 1, for example 0.0025 per pixel on
        // a 400-pixel slider.
        float w = Rects[rSlider].width;
        float d = 1.0f / w;

        // The texture width is truncated to whole pixels, and the ramp runs over that width.
        saturationTexture = new Texture2D((int)w, 1);

        for (int x = 0; x < saturationTexture.width; x++)
        {
            saturationTexture.SetPixel(x, 0, new Color(i, i, i));
            i += d;
        }

        saturationTexture.Apply();
        
        // A copy of the slider style whose track is the gradient texture, so the skin's own style
        // is left unchanged.
        saturationStyle = new GUIStyle(skin.horizontalSlider);
        saturationStyle.normal.background = saturationTexture;
    }

    /// <summary>
    /// Captured after every Awake and used whenever a paused screen closes.
    /// </summary>
    void Start()
    {
        tS = Time.timeScale;
    }

	void Update()
	{
        // GetKeyUp fires once on release, so a held key does not step back through several
        // screens.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            switch (State)
            {
            case (int)GUIStates.Normal:
                Application.Quit();
                Time.timeScale = 0;
                break;

            case (int)GUIStates.Settings:
                ToggleSettingsWindow();
                break;

            // Escape in a color window commits the current pick, just as its close button does.
            case (int)GUIStates.DiceColor:
                ToggleColorWindow((int)GUIStates.Settings);
                break;

            case (int)GUIStates.BackgroundColor:
                ToggleColorWindow((int)GUIStates.Settings);
                break;

            case (int)GUIStates.Quit:
                Time.timeScale = tS;
                State = (int)GUIStates.Normal;
                break;
            // Same effect as ToggleDiceInfoWindow closing the dialog.
            case (int)GUIStates.DiceInfo:
                Time.timeScale = tS;
                State = (int)GUIStates.Normal;
                break;
            }
        }
	}

	/// <summary>
	/// Unity can call this several times per frame for layout and repaint events, so everything
	/// done in the window functions repeats per event.
	/// </summary>
	void OnGUI()
	{	
		switch(State)
		{
		case (int)GUIStates.Normal:
			DoNormal();
			break;
			
		case (int)GUIStates.Settings:
            GUI.Box(Rects[rSettingsDlg], string.Empty, skin.box);
            // Dice info reuses this window ID, which works because only one of the two is ever
            // drawn at a time.
            GUI.Window(rSettingsDlg, Rects[rSettingsDlg], DoSettingsWindow, string.Empty, skin.window);
            break;

        case (int)GUIStates.BackgroundColor:
            // Both color states share DoColorChange and the settings rect; the window ID decides
            // the title.
            GUI.Window(rBgColorDlg, Rects[rSettingsDlg], DoColorChange, string.Empty, skin.window);
            break;
			
		case (int)GUIStates.DiceColor:
            GUI.Window(rDiceColorDlg, Rects[rSettingsDlg], DoColorChange, string.Empty, skin.window);
            break;
            
        case (int)GUIStates.Quit:
            break;

        case (int)GUIStates.DiceInfo:
            GUI.Window(rSettingsDlg, Rects[rSettingsDlg], DoDiceInfo, string.Empty, skin.window);            
            break;
		}
	}


	/**
	 * Color setup window
	 */
    void DoColorChange(int windowID)
    {
        // GUIPrevY is a running y cursor in window coordinates: each row sets a shared rect's y,
        // draws, then advances by height plus bottom margin.
        float GUIPrevY = Rects[rDialogHeader].y;

        GUIStyle style = skin.GetStyle("CloseBtn");
        if (GUI.Button(new Rect(closeX, closeY, closeSize, closeSize), string.Empty, style))
        {
            ToggleColorWindow((int)GUIStates.Settings);
        }

        style = skin.GetStyle("DialogHeader");
        // The dice title advances by the stored header height, while the background title measures
        // its wrapped height because it may take more lines.
        if (windowID == rDiceColorDlg)
        {
            GUI.Label(new Rect(Rects[rDialogHeader].x + 2, Rects[rDialogHeader].y + 2, Rects[rDialogHeader].width, Rects[rDialogHeader].height), "Dice color", shadowHeader);
            GUI.Label(Rects[rDialogHeader], "Dice color", style);
            GUIPrevY += Rects[rDialogHeader].height + style.margin.bottom;
        }
        else
        {
            GUI.Label(new Rect(Rects[rDialogHeader].x + 2, Rects[rDialogHeader].y + 2, Rects[rDialogHeader].width, Rects[rDialogHeader].height), "Background color", shadowHeader);
            GUI.Label(Rects[rDialogHeader], "Background color", style);
            GUIPrevY += style.CalcHeight(new GUIContent("Background color"), Rects[rDialogHeader].width) + style.margin.bottom;
        }

        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Color:", shadowLabel);
        GUI.Label(Rects[rLabel], "Color:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        Rects[rSlider].y = GUIPrevY;

        // Kept so the gradient is rebuilt only when the hue actually moves.
        float tempSliderValue = hSliderValue;

        // The slider runs 0..colorPicker.width, and the hue is read from row 10 at the truncated
        // slider value.
        hSliderValue = GUI.HorizontalSlider(Rects[rSlider], hSliderValue, 0, colorPicker.width, skin.horizontalSlider, skin.horizontalSliderThumb);
        lastSetColor = colorPicker.GetPixel((int)hSliderValue, 10);

        if (tempSliderValue != hSliderValue)
        {
            // b runs from -1 to just under +1, matching the saturation slider, so pixel x shows
            // what that slider position would give; on 400 pixels the step is 0.005, and pixel 200
            // shows the plain hue.
            float b = -1.0f;
            float d = 2.0f / saturationTexture.width;

            for (int x = 0; x < saturationTexture.width; x++)
            {
                saturationTexture.SetPixel(x, 0, lastSetColor + new Color(b, b, b));
                b += d;
            }
            saturationTexture.Apply();
        }

        GUIPrevY += Rects[rSlider].height + skin.horizontalSlider.margin.bottom;

        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Saturation:", shadowLabel);
        GUI.Label(Rects[rLabel], "Saturation:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        Rects[rSlider].y = GUIPrevY;

        // The -1..1 range is drawn over the gradient built above.
        satValue = GUI.HorizontalSlider(Rects[rSlider], satValue, -1, 1, saturationStyle, skin.horizontalSliderThumb);

        GUIPrevY += Rects[rSlider].height + skin.horizontalSlider.margin.bottom;

        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Result:", shadowLabel);
        GUI.Label(Rects[rLabel], "Result:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        // The added color has alpha 1 and nothing is clamped, so hue (1, 0.5, 0, 1) with satValue
        // 0.2 gives (1.2, 0.7, 0.2, 2).
        selectedCol = lastSetColor + new Color(satValue, satValue, satValue);

        Rects[rColorBox].y = GUIPrevY;
        styleTexture.SetPixel(0, 0, selectedCol);
        styleTexture.Apply();
        colorStyle.normal.background = styleTexture;
        GUI.Box(Rects[rColorBox], new GUIContent(string.Empty), colorStyle);

        GUIPrevY += Rects[rColorBox].height + skin.label.margin.bottom;
	}
	
	
	/**
	 * Normal state GUI
	 */
	void DoNormal()
	{
        // Drawn with an empty style, so it is an invisible tap area over the middle of the screen.
        if (GUI.Button(Rects[rRollBtn], string.Empty, rollBtnStyle))
        {
            showDiceInfoBtn = false;
            
            // ShowInterstitial is requested once for each die that has a Dice component, just
            // before that die rolls.
            GameObject[] dices = GameObject.FindGameObjectsWithTag("Dice");
            foreach (GameObject g in dices)
            {
                if (g)
                {
                    Dice d = (Dice)g.GetComponent(typeof(Dice));
                    if (d)
                    {
                        IxdanoSDK.AdManager.Instance.ShowInterstitial();
                        d.RollDice();
                    }
                }
            }
        }

        // Appears only after OnDiceInfoReady has reported results since the last roll.
        if (showDiceInfoBtn)
        {
            if (GUI.Button(Rects[rDiceInfo], string.Empty, diceInfoBtnStyle))
            {
                ToggleDiceInfoWindow();
            }
        }

        if (GUI.Button(Rects[rSettingsBtn], string.Empty, settingsBtnStyle))
        {
            ToggleSettingsWindow();
        }
	}
	
	
	/**
	 * Settings dialog window GUI
	 */
	void DoSettingsWindow(int windowID)
	{
        // Settings rows are a label followed by a control; rButton is reused for every control row
        // by resetting its y.
        float GUIPrevY = Rects[rDialogHeader].y;

        GUIStyle style = skin.GetStyle("CloseBtn");
        if (GUI.Button(new Rect(closeX, closeY, closeSize, closeSize), string.Empty, style))
        {
            ToggleSettingsWindow();
        }

        style = skin.GetStyle("DialogHeader");
        GUI.Label(new Rect(Rects[rDialogHeader].x + 2, Rects[rDialogHeader].y + 2, Rects[rDialogHeader].width, Rects[rDialogHeader].height), "Settings", shadowHeader);
        GUI.Label(Rects[rDialogHeader], "Settings", style);
        GUIPrevY += Rects[rDialogHeader].height + style.margin.bottom;

        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Sounds:", shadowLabel);
        GUI.Label(Rects[rLabel], "Sounds:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        Rects[rButton].y = GUIPrevY;
        // Toggles only the in-memory value; it is saved when settings close.
        if (sounds)
        {
            if (GUI.Button(Rects[rButton], "Yes", skin.button))
            {
                ToggleSound();
            }
        }
        else
        {
            if (GUI.Button(Rects[rButton], "No", skin.button))
            {
                ToggleSound();
            }
        }
        GUIPrevY += Rects[rButton].height + skin.button.margin.bottom;


        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Dice count:", shadowLabel);
        GUI.Label(Rects[rLabel], "Dice count:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        Rects[rButton].y = GUIPrevY;
        Rects[rPlusBtn].y = GUIPrevY;
        // The button is drawn and tested first; the bound check then keeps the count at 1 or more.
        if (GUI.Button(Rects[rButton], "-", skin.button) && dcount > 1)
        {
            dcount--;
        }

        Rects[rDiceCountTxt].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rDiceCountTxt].x + 2, Rects[rDiceCountTxt].y + 2, Rects[rDiceCountTxt].width, Rects[rDiceCountTxt].height), dcount.ToString(), shadowLabel);
        GUI.Label(Rects[rDiceCountTxt], dcount.ToString(), skin.label);

        // Upper bound is Dices.MAXNUMBEROFDICES.
        if (GUI.Button(Rects[rPlusBtn], "+", skin.button) && dcount < Dices.MAXNUMBEROFDICES)
        {
            dcount++;
        }
        GUIPrevY += Rects[rPlusBtn].height + skin.button.margin.bottom;



        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Dice color:", shadowLabel);
        GUI.Label(Rects[rLabel], "Dice color:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        Rects[rButton].y = GUIPrevY;
        // colorStyle is shared with the result swatch, so its background is swapped to the texture
        // for each swatch before drawing.
        colorStyle.normal.background = diceTexture;
        GUI.Box(Rects[rButton], new GUIContent(string.Empty), colorStyle);
        // A style-less button over the swatch catches the tap without drawing anything.
        if (GUI.Button(Rects[rButton], string.Empty, GUIStyle.none))
        {
            ToggleColorWindow((int)GUIStates.DiceColor);
        }
        GUIPrevY += Rects[rButton].height + skin.button.margin.bottom;



        Rects[rLabel].y = GUIPrevY;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), "Background color:", shadowLabel);
        GUI.Label(Rects[rLabel], "Background color:", skin.label);
        GUIPrevY += Rects[rLabel].height + skin.label.margin.bottom;

        Rects[rButton].y = GUIPrevY;
        colorStyle.normal.background = bgTexture;
        GUI.Box(Rects[rButton], new GUIContent(string.Empty), colorStyle);
        if (GUI.Button(Rects[rButton], string.Empty, GUIStyle.none))
        {
            ToggleColorWindow((int)GUIStates.BackgroundColor);
        }
        GUIPrevY += Rects[rButton].height + skin.button.margin.bottom;
	}
	
	
	/**
	 * Switch to color picker dialog window.
	 */
	void ToggleColorWindow(int s)
	{
        // From Settings, s picks which saved pair is loaded into the working values; any other s
        // leaves State unchanged.
        if (State == (int)GUIStates.Settings) {
            if (s == (int)GUIStates.BackgroundColor) {
				hSliderValue = bgSliderValue;
				satValue = bgSatValue;
                State = (int)GUIStates.BackgroundColor;
			} else if (s == (int)GUIStates.DiceColor) {
				hSliderValue = diceSliderValue;
				satValue = diceSatValue;
                State = (int)GUIStates.DiceColor;
			}
		}
		else
		{
            // From a color state this commits the working values to that target; from any other
            // state nothing is committed, and State always ends up as Settings.
            switch (State)
            {
            case (int)GUIStates.BackgroundColor:
                bgSliderValue = hSliderValue;
				bgSatValue = satValue;
				bgColor = selectedCol;
                bgTexture.SetPixel(0, 0, bgColor);
                bgTexture.Apply();
                // The background color reaches the walls at once, while the dice color waits for
                // the broadcast in SavePlayerPrefs.
                SetWallColors(bgColor);
                break;

            case (int)GUIStates.DiceColor:
                diceSliderValue = hSliderValue;
				diceSatValue = satValue;
				diceColor = selectedCol;
                diceTexture.SetPixel(0, 0, diceColor);
                diceTexture.Apply();
                break;
			}
            State = (int)GUIStates.Settings;
		}
	}
	
	
	/**
	 * Toggle sounds settings value
	 */
	void ToggleSound()
	{
		sounds = !sounds;
	}


	/// <summary>
	/// Closing saves and restores time scale; opening pauses the game.
	/// </summary>
	void ToggleSettingsWindow() 
	{
		if(State == (int)GUIStates.Settings) {
			SavePlayerPrefs();
			State = (int)GUIStates.Normal;
			Time.timeScale = tS;
			return;
		}
		
		Time.timeScale = 0;
		State = (int)GUIStates.Settings;
	}


    /// <summary>
    /// Same pause and restore pattern as the settings window, but nothing is saved.
    /// </summary>
    void ToggleDiceInfoWindow()
    {
        if (State == (int)GUIStates.DiceInfo)
        {
            State = (int)GUIStates.Normal;
            Time.timeScale = tS;
            return;
        }

        Time.timeScale = 0;
        State = (int)GUIStates.DiceInfo;
    }
	
	
	/**
	 * Save state to PlayerPrefs
	 */
    void SavePlayerPrefs()
    {
		// Start new game session key
		PlayerPrefs.SetInt("Settings", 1);
		// The "Settings" key written above tells LoadPlayerPrefs that a save exists.
		PlayerPrefs.SetInt("DiceCount", dcount);
		PlayerPrefs.SetFloat("Slider", diceSliderValue);
		PlayerPrefs.SetFloat("Sat", diceSatValue);
		
		PlayerPrefs.SetFloat("DiceColorR", diceColor.r);
		PlayerPrefs.SetFloat("DiceColorG", diceColor.g);
		PlayerPrefs.SetFloat("DiceColorB", diceColor.b);
		PlayerPrefs.SetFloat("DiceColorA", diceColor.a);

		PlayerPrefs.SetFloat("BGSlider", bgSliderValue);
		PlayerPrefs.SetFloat("BGSat", bgSatValue);
		PlayerPrefs.SetFloat("BGColorR", bgColor.r);
		PlayerPrefs.SetFloat("BGColorG", bgColor.g);
		PlayerPrefs.SetFloat("BGColorB", bgColor.b);
		PlayerPrefs.SetFloat("BGColorA", bgColor.a);

		// Deleting the key on "off" lets LoadPlayerPrefs read sounds with HasKey.
		if(sounds) {
			PlayerPrefs.SetInt("Sounds", 1);
		} else {
			PlayerPrefs.DeleteKey("Sounds");
		}
		
		// Writes the stored values to disk now instead of waiting for the application to quit.
		PlayerPrefs.Save();
		

		//
		// Send settings to the dices.
		//
        GameObject dicesGroup = GameObject.Find("Dices");
        // Only broadcasts if the object exists and sits at the hierarchy root; BroadcastMessage
        // reaches it and all its children, and DontRequireReceiver suppresses the error when none
        // handles the message.
        if (dicesGroup && dicesGroup.transform.parent == null)
        {
            dicesGroup.gameObject.BroadcastMessage("OnDiceCount", dcount, SendMessageOptions.DontRequireReceiver);
            dicesGroup.gameObject.BroadcastMessage("OnSounds", sounds, SendMessageOptions.DontRequireReceiver);
        }

		// Updating the baseline first means the same color is not broadcast again on the next
		// save.
		if(playerPrefsColor != diceColor) {
			playerPrefsColor = diceColor;
            // The color broadcast also requires dicePrefab to be assigned.
            if (dicePrefab != null &&  dicesGroup && dicesGroup.transform.parent == null)
            {
                dicesGroup.gameObject.BroadcastMessage("OnChangeColor", diceColor, SendMessageOptions.DontRequireReceiver);
            }
		}

        //
        // Save Dice & BG colors to textures
        //
        SetWallColors(bgColor);
        // Keeps the settings swatches in step with the committed colors.
        diceTexture.SetPixel(0, 0, diceColor);
        diceTexture.Apply();
        bgTexture.SetPixel(0, 0, bgColor);
        bgTexture.Apply();
    }
	
	/**
	 * Load state from PlayerPrefs
	 */
    void LoadPlayerPrefs()
    {
		// With no save yet, sounds default to on; afterwards they are on only if the "Sounds" key
		// exists.
		if(PlayerPrefs.HasKey("Settings")) {
			sounds = PlayerPrefs.HasKey("Sounds");
		} else {
			sounds = true;
		}
		// Each getter falls back to its second argument when the key is missing.
		dcount = PlayerPrefs.GetInt("DiceCount", 2);
		diceSliderValue = PlayerPrefs.GetFloat("Slider", 86.25675f);
		diceSatValue = PlayerPrefs.GetFloat("Sat", 0.1031138f);
		
		diceColor.r = PlayerPrefs.GetFloat("DiceColorR", 1.095271f);
		diceColor.g = PlayerPrefs.GetFloat("DiceColorG", 1.103114f);
		diceColor.b = PlayerPrefs.GetFloat("DiceColorB", 0.1031138f);
		diceColor.a = PlayerPrefs.GetFloat("DiceColorA", 2f);
		// This baseline means the first save broadcasts a color only if it was changed.
		playerPrefsColor = diceColor;

		bgSliderValue = PlayerPrefs.GetFloat("BGSlider", 312.4724f);
		bgSatValue = PlayerPrefs.GetFloat("BGSat", 0.128f);
		bgColor.r = PlayerPrefs.GetFloat("BGColorR", 0.128f);
		bgColor.g = PlayerPrefs.GetFloat("BGColorG", 0.4691765f);
		bgColor.b = PlayerPrefs.GetFloat("BGColorB", 1.128f);
		bgColor.a = PlayerPrefs.GetFloat("BGColorA", 2f);
		
        // Walls and swatches show the loaded colors before the first frame is drawn.
        SetWallColors(bgColor);
        diceTexture.SetPixel(0, 0, diceColor);
        diceTexture.Apply();
        bgTexture.SetPixel(0, 0, bgColor);
        bgTexture.Apply();
    }

    /// <summary>
    /// Every direct child of "Walls" needs a Renderer; .material gives each renderer its own
    /// material instance before it is recolored.
    /// </summary>
    void SetWallColors(Color newcolor)
    {
        GameObject wallGroup = GameObject.Find("Walls");
        if (wallGroup != null)
        {
            foreach (Transform child in wallGroup.transform)
            {
                child.GetComponent<Renderer>().material.color = new Color(newcolor.r, newcolor.g, newcolor.b, newcolor.a);
            }
        }
    }


	/**
	 * Dice info dialog window
	 */
    void DoDiceInfo(int windowId)
    {
        // Shows one face texture per valid die, the total below them, and closes on any tap.
        float GUIPrevY = Rects[rDialogHeader].y;
        
        GUIStyle style = skin.GetStyle("CloseBtn");
        if (GUI.Button(new Rect(closeX, closeY, closeSize, closeSize), string.Empty, style))
        {
            ToggleDiceInfoWindow();
        }

        style = skin.GetStyle("DialogHeader");
        GUI.Label(new Rect(Rects[rDialogHeader].x + 2, Rects[rDialogHeader].y + 2, Rects[rDialogHeader].width, Rects[rDialogHeader].height), "Dices", shadowHeader);
        GUI.Label(Rects[rDialogHeader], "Dices", style);
        GUIPrevY += Rects[rDialogHeader].height + style.margin.bottom;

        // Tiles are a fifth of the height left below the header, so a 600-pixel dialog with the
        // cursor at 100 gives 100-pixel tiles.
        float side = (Rects[rSettingsDlg].height - GUIPrevY) / 5.0f;

        float GUICurrentX = skin.window.padding.left;

        // Tiles fill left to right and wrap to a new row when the next tile would pass the right
        // padding.
        for (int i = 0; i < Dices.MAXNUMBEROFDICES; i++)
        {
            if (diceValues[i] > 0 && diceValues[i] <= 6)
            {
                GUI.DrawTexture(new Rect(GUICurrentX, GUIPrevY, side, side), Numbers[diceValues[i]-1], ScaleMode.ScaleToFit);
                GUICurrentX += side;
                if (GUICurrentX + side > Rects[rSettingsDlg].width - skin.window.padding.right)
                {
                    GUICurrentX = skin.window.padding.left;
                    GUIPrevY += side;
                }
            }
        }

        // A partly filled last row still needs the cursor moved below it before the total is
        // drawn.
        if (GUICurrentX > skin.window.padding.left)
        {
            GUIPrevY += side;
        }

        Rects[rLabel].y = GUIPrevY;
        string sum = "Total: " + diceTotalSum;
        GUI.Label(new Rect(Rects[rLabel].x + 2, Rects[rLabel].y + 2, Rects[rLabel].width, Rects[rLabel].height), sum, shadowLabel);
        GUI.Label(Rects[rLabel], sum, skin.label);
        
        // A transparent button covering the window, so a tap anywhere closes the dialog.
        if (GUI.Button(new Rect(0, 0, Rects[rScreenSize].width, Rects[rScreenSize].height - adAreaHeight), string.Empty, rollBtnStyle))
		{
            ToggleDiceInfoWindow();
		}
    }


    /// <summary>
    /// Sorts the caller's array in place, swapping only pairs where both values are positive, so
    /// zeros stay where they are; for example [5, 0, 2] becomes [2, 0, 5].
    /// </summary>
    void OnDiceInfoReady(int[] values)
    {
        showDiceInfoBtn = true;

		for (int i=0; i<values.Length-1; i++) {
			for (int j=i+1; j<values.Length; j++) {
				if (values[i] > values[j] && values[i] > 0 && values[j] > 0) {
					int val = values[j];
					values[j] = values[i];
					values[i] = val;
				}
			}
		}

        diceTotalSum = 0;
        
        // Reads the first MAXNUMBEROFDICES entries, so values must be at least that long; only
        // faces 1..6 are summed, so [2, 0, 5] gives a total of 7.
        for (int i = 0; i < Dices.MAXNUMBEROFDICES; i++)
        {
            diceValues[i] = values[i];
            if (values[i] >= 1 && values[i] <= 6)
            {
                diceTotalSum += values[i];
            }
        }
    }

}
