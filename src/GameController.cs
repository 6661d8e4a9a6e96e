/*
 * Runs the game's top-level flow as a state machine. Update dispatches on the private state field
 * to per-state handlers that poll Escape, refresh the score, best score, gold and level displays,
 * and react when Map reports SUCCESS or FAIL. Screens are popups from one list: OpenPopup hides
 * the others, records curPopup and sets isPopupOpen half a second later, and ClosePopup either
 * restores prevPopup or returns to play, starting a new game after a result. Start must load
 * RuntimeUtil and User data before the link indices, sound option and language sprites are read.
 * ChangeStory re-skins sprites and music per theme, and store, ad and Google Play callbacks update
 * the shared User data and save it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using System.Security.Cryptography;
using System.Text;

using UnityEngine;

using DG.Tweening;
using UnityEngine.Advertisements;

public class GameController : MonoBehaviour
{
	/// <summary>
	/// Link identifiers that ShowLink, OnResultGameLink and OnThemeLink compare against linkID by
	/// value.
	/// </summary>
	private const string LINK_RATE = "rate";
	private const string LINK_GAME = "game";
	private const string LINK_TAP = "ts";
	private const string LINK_CREVICE = "cr";
	
	private const string LINK_AD = "ad1";
	
	/// <summary>
	/// ShowLink's branch for this id picks a concrete theme id from LINK_THEMES.
	/// </summary>
	private const string LINK_THEME = "th";
	private const string LINK_TH_ORC = "t_or";
	private const string LINK_TH_PRINCESS = "t_pr";
	private const string LINK_TH_WITCH = "t_wi";
	
	private const string LINK_GIFT = "gift";

	/// <summary>
	/// optionObject and the popup objects through menuObject, except iguiObject, are put in the
	/// popups list by InitComponents, so OpenPopup and ClosePopup hide them together.
	/// </summary>
	public GameObject optionObject;
	public GameObject iguiObject;
	
	public GameObject resultObject;
	
	public GameObject quitObject;
	public GameObject restartObject;
	public GameObject creditObject;
	public GameObject helpObject;
	public GameObject menuObject;

	/// <summary>
	/// Its sprite switches between button_sound_on and button_sound_off, and UpdateLangSprite may
	/// add a "_ko" suffix.
	/// </summary>
	public GameObject optionSoundObject;
	public GameObject optionRestoreObject;
	
	/// <summary>
	/// ShowMenu sets its local x to -5 for themes 2 and up and to 0 otherwise, keeping the y and z
	/// it already has.
	/// </summary>
	public GameObject scrollContentObject;
	
	public AudioClip soundButton;
	public AudioClip soundSlide;
	public AudioClip soundLevelUp;
	public AudioClip soundGift;
	
	/// <summary>
	/// Background music clips indexed by themeIdx in ChangeStory, so there must be one per theme.
	/// </summary>
	public AudioClip[] bgs;

	// play ^ ^
	public tk2dTextMesh scoreText;
	/// <summary>
	/// While playing, this shows the live score once it beats the stored best: score 300 against a
	/// best of 250 shows 300.
	/// </summary>
	public tk2dTextMesh bestScoreText;
	/// <summary>
	/// Set to the sprite named "lavel_" followed by the level number.
	/// </summary>
	public tk2dSprite levelSprite;
	public tk2dTextMesh goldText;
	public tk2dSprite playSprite;
	/// <summary>
	/// Shown and faded out by OnStoryClick when it gets theme -1.
	/// </summary>
	public GameObject commingObj;
	public tk2dSprite menuGoldSprite;
	public tk2dTextMesh menuGoldText;
	public tk2dTextMesh menuLevelText;
	/// <summary>
	/// Shown and faded out when a theme costs more gold than the user has.
	/// </summary>
	public GameObject lackGoldObj;
	
	// result v v
	public tk2dTextMesh resultScoreText;
	public tk2dTextMesh resultGoldText;
	public tk2dSprite resultLevelSprite;
	/// <summary>
	/// Set to "knight_" plus the level as two digits, so level 5 gives knight_05.
	/// </summary>
	public tk2dSprite resultCharSprite;
	
	// help info
	public tk2dSprite helpTitleSprite;

	/// <summary>
	/// Hidden while a popup is open and shown again when ClosePopup returns to play.
	/// </summary>
	public GameObject optionButtonObject;
	public GameObject helpButtonObject;
	//=============================================
	
	List<GameObject> popups;
	/// <summary>
	/// Level last drawn by UpdatePlay; StartPlay sets it to -1 so the first frame of a game redraws
	/// the level sprite for any level other than -1.
	/// </summary>
	private int savedLevel;

	/// <summary>
	/// Objects whose sprites UpdateLang switches between the plain and "_ko" names.
	/// </summary>
	public GameObject[] langObjs;
	/// <summary>
	/// Sprites that ChangeStory moves to the current theme's collection under the same sprite name.
	/// </summary>
	public tk2dSprite[] storyObjs;
	/// <summary>
	/// Sprite collections indexed by theme; CurSC reads SCs[themeIdx], so themeIdx must be a valid
	/// index before CurSC or CurAnim is used.
	/// </summary>
	public tk2dSpriteCollection[] SCs;
	/// <summary>
	/// Stays -1 from Awake until the first ChangeStory; ChangeStory compares against it to skip a
	/// switch to the theme already shown.
	/// </summary>
	public int themeIdx = -1;
	/// <summary>
	/// Theme most recently picked in OnStoryClick; OnPlayClick switches to it before starting.
	/// </summary>
	private int nextThemeIdx;
	
	/// <summary>
	/// Per theme, whether its story achievement has been reported in this session; theme 0 starts
	/// true, so none is reported for it.
	/// </summary>
	private bool[] storyAchDone = { true, false, false, false };

	/// <summary>
	/// Levels whose achievement was already reported this session, so each is sent once; created in
	/// Start.
	/// </summary>
	private List<int> achDone;

	public tk2dSpriteAnimation[] Anims;
	public Banner[] banners;

	public tk2dSprite rateLinkSprite;
	public tk2dSprite themeLinkSprite;
	public tk2dSprite gameLinkSprite;
	public AdsButton adsLinkObject;
	public GiftBox giftLinkObject;
	/// <summary>
	/// Id chosen by ShowLink for the result screen; after the game branch it holds LINK_TAP or
	/// LINK_CREVICE rather than LINK_GAME, which OnResultGameLink relies on.
	/// </summary>
	private string linkID;
	private string[] LINK_GAMES = new string[]{ LINK_CREVICE, LINK_TAP };
	private string[] LINK_THEMES = new string[]{ LINK_TH_WITCH };
	/// <summary>
	/// ShowLink walks this array in order, one entry per result: a stored linkIdx of 3 shows rate
	/// and then wraps to 0, the gift, next time.
	/// </summary>
	private string[] LINK_ARR = new string[]{ LINK_GIFT, LINK_GAME, LINK_AD, LINK_RATE };

	//============================================
	public tk2dSpriteCollection CurSC {
		get { return SCs[themeIdx]; }
	}
	public tk2dSpriteAnimation CurAnim {
		get { return Anims[themeIdx]; }
	}
	
	/// <summary>
	/// Set true once the Google Play sign-in attempt has resolved or been skipped.
	/// </summary>
	private bool isGooglePlayInited;
	//============================================
	void Awake()
	{
		Util.d("Awake");

		// Set in Awake so other scripts can reach the controller from their own Start.
		GameController.Instance = this;

		// DOTween is set up here, before OpenPopup's DOScale tween, with recycling off, safe mode
		// on and only errors logged.
		DG.Tweening.DOTween.Init(false, true, DG.Tweening.LogBehaviour.ErrorsOnly);
		
		// With -1 here, the first ChangeStory to a real theme never returns early.
		themeIdx = -1;
  		
	}
	
	/// <summary>
	/// Returns at once if story is already current; otherwise re-skins each non-null story sprite,
	/// tells Map, and sets the theme's music, which starts only when the sound option is 1. story
	/// must be a valid index into SCs and bgs.
	/// </summary>
	public void ChangeStory(int story)
	{
		Util.d("ChangeStory" + themeIdx + "->" + story);
		if(themeIdx == story)
		{
			return;
		}
		themeIdx = story;

		foreach(tk2dSprite obj in storyObjs)
		{
			if(obj)
			{
				// Keeps the current sprite name, so every theme collection must hold sprites with
				// the same names.
				string sprName = obj.CurrentSprite.name;
				obj.SetSprite(CurSC.spriteCollection, sprName);
			}
		}
		
		// Called after themeIdx is updated, so Map sees the new theme.
		Map.Instance.ChangeStory();

		GetComponent<AudioSource>().clip = bgs[themeIdx];
		// The sound option is 1 when on.
		bool soundOn = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_SOUND) == 1;
		if(soundOn)
		{
			GetComponent<AudioSource>().Play();
		}
	}

	/// <summary>
	/// Callback type used by InitService for sign-in success and failure.
	/// </summary>
	public delegate void ApiInitCallback();

	bool IsShowAds()
	{
		if(Application.isEditor)
		{
			return false;
		}
		
		return false;
	}

	/// <summary>
	/// Order matters: saved options and user data load first, the stored link indices are wrapped,
	/// services are configured, then UI setup reads the loaded options.
	/// </summary>
	void Start()
	{
		Util.d("GameController.Start");
		
		RuntimeUtil.Instance.Load();
		User.Instance.LoadData();
		
		// Wraps stored rotation indices into range; a stored linkIdx of 6 with four entries
		// becomes 2, the ad link.
		User.Instance.linkIdx %= LINK_ARR.Length;
		User.Instance.linkGameIdx %= LINK_GAMES.Length;
		User.Instance.linkThemeIdx %= LINK_THEMES.Length;
		
		InitGooglePlay ();
		
		if (GameConfig.USE_FLURRY) {
			AndroidHub.Instance.ConfigFlurry ("FLURRY_API_KEY");
		}
		
		// The three callbacks send a purchase, the list of owned items and a restored item to
		// OnBuyItem, OnCheckBuyItem and OnRestoreItem.
		AndroidHub.Instance.ConfigIAB (
			"IAB_PUBLIC_KEY_PLACEHOLDER", 
			(string sku) => {
				this.OnBuyItem(sku);
			}, 
			(string[] skuList) => {
				this.OnCheckBuyItem(skuList);
			}, 
			(string sku) => {
				this.OnRestoreItem(sku);
			})
		;
		
		// Runs after RuntimeUtil.Load because it reads the sound option to pick the button sprite.
		InitComponents ();

		UpdateLang ();
		
		// UpdatePlay adds to this list, so it has to exist before play starts.
		achDone = new List<int> ();

		if (Advertisement.isSupported) {
			Advertisement.Initialize ("UNITY_ADS_GAME_ID", false);
		}

		// Set last, so the first Update dispatch goes to UpdateTitle.
		state = STATE.ST_TITLE;
		return;
	}
	
	/// <summary>
	/// Builds the popup list that OpenPopup and ClosePopup iterate and hides every popup; every
	/// entry must be assigned, or SetActive throws.
	/// </summary>
	void InitComponents()
	{
		popups = new List<GameObject>();
		popups.Add(optionObject);
		popups.Add(resultObject);
		popups.Add(quitObject);
		popups.Add(restartObject);
		popups.Add(creditObject);
		popups.Add(helpObject);
		popups.Add(menuObject);
		
		foreach(GameObject popObj in popups)
		{
			popObj.SetActive(false); // init
		}

		bool isSoundOn = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_SOUND) == 1;
		optionSoundObject.GetComponent<tk2dSprite>().SetSprite(isSoundOn ? "button_sound_on" : "button_sound_off");
	}
	//=============================================
	// Update
	//=============================================
	void Update()
	{
		// States without a case do nothing in Update.
		switch(state)
		{
			case STATE.ST_PLAY:
				UpdatePlay();
				break;
			case STATE.ST_TITLE:
				UpdateTitle();
				break;
			case STATE.ST_MENU:
				UpdateMenu();
				break;
			case STATE.ST_RESULT:
				UpdateResult();
				break;
			case STATE.ST_CREDIT:
				UpdateCredit();
				break;
			case STATE.ST_OPTION:
				UpdateOption();
				break;
			case STATE.ST_SHARE:
				UpdateShare();
				break;
		}
	}
	
	/// <summary>
	/// ShowMenu moves state to ST_MENU, so this opens the menu once, on the user's saved theme.
	/// </summary>
	void UpdateTitle()
	{
		if (IsTitleLoaded())
		{
			Util.d("Title loaded: StartMenu");
			
			ShowMenu (User.Instance.currentTheme);
		}
	} 
	
	/// <summary>
	/// Runs every frame during play, refreshing the labels, handling Escape and watching Map's
	/// state for the end of a game.
	/// </summary>
	void UpdatePlay()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// isPopupOpen turns true only half a second after OpenPopup, so an Escape inside that
			// window opens the quit popup again instead of closing.
			if(isPopupOpen)
			{
				ClosePopup();
			}
			else
				ShowQuit();
		}
		
		scoreText.text = Map.Instance.score.ToString();

		if (Map.Instance.score > User.Instance.GetMaxScore ()) {
			bestScoreText.text = Map.Instance.score.ToString ();
		} else {
			bestScoreText.text = User.Instance.GetMaxScore ().ToString ();
		}

		goldText.text = User.Instance.GetGold().ToString();
		
		// On a level change, redraws the level sprite and, when signed in, reports that level's
		// achievement once per session.
		if(savedLevel != Map.Instance.level)
		{
			levelSprite.SetSprite(string.Format("lavel_{0}", Map.Instance.level));

			savedLevel = Map.Instance.level;
			if (IsGameCenter ()) {
				// Indexed by level; a null entry means the level has no achievement.
				string achId = GameConfig.ACHIEVEMENTS_IDS [Map.Instance.level];
				if (achId != null) {
					
					if(!achDone.Contains(Map.Instance.level))
					{
						Social.ReportProgress (achId, 100, (bool success) => {});
						achDone.Add(Map.Instance.level);
					}
				}
			}
		}
		
		// Both outcomes lead to ShowPlayResult, which changes state, so later frames do not call
		// it again.
		if (Map.Instance.state == MAP_STATE.SUCCESS) {
			ShowPlayResult (true);
		} else if (Map.Instance.state == MAP_STATE.FAIL) {
			ShowPlayResult (false);
		}
	}

	void UpdateAds()
	{
	}

	void UpdateTutorial()
	{
	}
	
	/// <summary>
	/// With a popup remembered in prevPopup, Escape closes the current one; otherwise the current
	/// popup is remembered and quit opens, so closing quit brings the menu back.
	/// </summary>
	void UpdateMenu()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(prevPopup)
			{
				ClosePopup();
			}
			else
			{
				prevPopup = curPopup;
				ShowQuit();
			}
		}
	}
	
	void UpdateResult()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePopup();
		}
	}
	
	void UpdateCredit()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePopup();
		}
	}
	
	void UpdateOption()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ClosePopup();
		}
	}
	
	void UpdateShare()
	{
	}
	
	/// <summary>
	/// Clears the map before starting, for a fresh board.
	/// </summary>
	void _StartPlay(bool force)
	{
		Map.Instance.ClearMap();
		StartPlay(force);
	}
	
	/// <summary>
	/// Without force the call is ignored while already playing; force lets a restart run in
	/// ST_PLAY.
	/// </summary>
	void StartPlay(bool force)
	{
        if (state == STATE.ST_PLAY && !force)
		{
			return;
		}
        Util.d("StartPlay");

		// UpdateTitle later reads this field to choose the theme the menu opens on.
		User.Instance.currentTheme = themeIdx;
		
		state = STATE.ST_PLAY;
		
		savedLevel = -1; 
		
		Map.Instance.InitPlay();
	}

	void EndPlay()
	{
		Map.Instance.EndPlay ();
	}

	/// <summary>
	/// Ignored when already in the menu. ChangeStory runs before OnStoryClick, so OnStoryClick's
	/// own ChangeStory finds the theme current and returns early.
	/// </summary>
	void ShowMenu(int themeIdx)
	{
		if(state == STATE.ST_MENU)
		{
			return;
		}
		Util.d("ShowMenu");
		state = STATE.ST_MENU;

		ChangeStory (themeIdx);

		Map.Instance.InitMenu ();

		OpenPopup (menuObject);

		optionButtonObject.gameObject.SetActive(false);
		helpButtonObject.gameObject.SetActive(false);

		OnStoryClick (themeIdx);

		float posX = 0;
		// Themes 2 and up shift the scroll content to x = -5; lower themes reset it to 0.
		if (themeIdx >= 2) {
			posX = -5f;
		}
		scrollContentObject.transform.localPosition = new Vector3(posX, scrollContentObject.transform.localPosition.y, scrollContentObject.transform.localPosition.z);


		scoreText.text = Map.Instance.score.ToString();
		bestScoreText.text = User.Instance.GetMaxScore().ToString();
		goldText.text = User.Instance.GetGold().ToString();

		foreach(Banner banner in banners)
		{
			banner.Init();
		}
	}
	
	/// <summary>
	/// The capture coroutine waits 0.8 s, before the result popup opens at 1.0 s. Play data and
	/// both stores are saved before EndPlay.
	/// </summary>
	void ShowPlayResult(bool success)
	{
		if(state == STATE.ST_RESULT)
		{
			return;
		}
		StartCoroutine(TakeScreenShot());
		
		state = STATE.ST_RESULT;

		resultScoreText.text = Map.Instance.score.ToString();
		// The D2 format pads the level to two digits, so level 7 gives knight_07.
		resultCharSprite.SetSprite(string.Format("knight_{0:D2}", Map.Instance.level));

		resultGoldText.text = Map.Instance.mapGold.ToString();

		resultLevelSprite.SetSprite(string.Format("lavel_{0}", Map.Instance.level));
		
		User.Instance.UpdatePlayData(1, Map.Instance.score, Map.Instance.level);
		User.Instance.SaveData();
		RuntimeUtil.Instance.Save();
		
		// Picks and shows the single link for this result screen and advances the stored rotation.
		ShowLink ();
		
		EndPlay();

		Invoke("_ShowResult", 1.0f);
	}
	
	void SetLinkIdx()
	{
		while (true) {
		}
	}
	
	/// <summary>
	/// Hides all five link widgets, then walks LINK_ARR from the stored index, advancing it by one
	/// per pass, until a branch shows a widget and breaks.
	/// </summary>
	void ShowLink()
	{
		adsLinkObject.gameObject.SetActive (false);

		gameLinkSprite.gameObject.SetActive (false);
		
		themeLinkSprite.gameObject.SetActive (false);
		
		rateLinkSprite.gameObject.SetActive (false);

		giftLinkObject.gameObject.SetActive (false);
		
		while (true) {
			linkID = LINK_ARR [User.Instance.linkIdx];
			User.Instance.linkIdx = (User.Instance.linkIdx + 1) % LINK_ARR.Length;
		
			if(linkID == LINK_AD)
			{
				adsLinkObject.gameObject.SetActive(true);
				adsLinkObject.Show ();
				break;
			}
			else if(linkID == LINK_GIFT)
			{
				giftLinkObject.gameObject.SetActive(true);
				giftLinkObject.Show ();
				break;
			}
			else if(linkID == LINK_RATE)
			{
				if(!User.Instance.IsRated ())
				{
					rateLinkSprite.gameObject.SetActive (true);
					break;
				}
				else {
					// After the rate link has been used, the gift takes its place, and linkID is
					// rewritten so later handlers treat it as a gift.
					linkID = LINK_GIFT;
					
					giftLinkObject.gameObject.SetActive(true);
					giftLinkObject.Show ();
					break;
				}
			}
			else if(linkID == LINK_GAME)
			{
				// Alternates between the linked games with its own rotation index, independent of
				// linkIdx.
				linkID = LINK_GAMES[User.Instance.linkGameIdx];
				User.Instance.linkGameIdx = (User.Instance.linkGameIdx + 1) % LINK_GAMES.Length;
				
				if(linkID == LINK_TAP)
				{
					gameLinkSprite.gameObject.SetActive (true);
					gameLinkSprite.SetSprite("ad_tapspace");
				}
				else {
					gameLinkSprite.gameObject.SetActive (true);
					gameLinkSprite.SetSprite("ad_crevice");
				}
				break;
			}
			else if(linkID == LINK_THEME)
			{
				linkID = LINK_THEMES[User.Instance.linkThemeIdx];
				User.Instance.linkThemeIdx = (User.Instance.linkThemeIdx + 1) % LINK_THEMES.Length;
				
				// Shows the ad only while theme 3 is locked; otherwise the loop moves on to the
				// next entry.
				if(User.Instance.themeOpen[3] == 0)
				{
					themeLinkSprite.gameObject.SetActive (true);
					themeLinkSprite.SetSprite("ad_witch");
					
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Called by name through Invoke from ShowPlayResult one second after the game ends.
	/// </summary>
	void _ShowResult()
	{
		OpenPopup(resultObject);
	}
	
	void ShowOption()
	{
		if(state == STATE.ST_OPTION)
		{
			return;
		}
		state = STATE.ST_OPTION;
		
		OpenPopup(optionObject);
	}
	
	void ShowCredit()
	{
		if(state == STATE.ST_CREDIT)
		{
			return;
		}
		state = STATE.ST_CREDIT;
		
		OpenPopup(creditObject);
	}
	
	void ShowQuit()
	{
		OpenPopup(quitObject);
	}
	
	/// <summary>
	/// Opens the restart prompt only during play while Map is in WAIT.
	/// </summary>
	void ShowRestart()
	{
		if(state != STATE.ST_PLAY || Map.Instance.state != MAP_STATE.WAIT)
		{
			return;
		}
		
		OpenPopup(restartObject);
	}
	
	/// <summary>
	/// Builds the grid of info sprites once, then on every call sets each cell to the normal or "
	/// 1" variant for theme idx, using that theme's collection.
	/// </summary>
	public void ShowHelp(int idx)
	{
		OpenPopup(helpObject);
		
		if(infoObjs == null)
		{
			infoObjs = new List<tk2dSprite>();
			int colCnt = 4;
			for(int i = 0; i < Map.MAX_NUM; i++)
			{
				GameObject obj = new GameObject("unit");
				tk2dSprite mesh = obj.AddComponent<tk2dSprite>();
				mesh.transform.SetParent(helpObject.transform);
				// Four columns spaced 1.4 across and rows 1.6 down; cell 5 is column 1, row 1, at
				// x = (1 - 2 + 0.5) * 1.4 = -0.7 and y = -1.6 + 1.1 = -0.5.
				obj.transform.localPosition = new Vector3((i % colCnt - colCnt * 0.5f + 0.5f) * 1.4f, -(i / colCnt) * 1.6f + 1.1f, -1);
				obj.transform.localScale = new Vector3(1f, 1f, 1f);
				
				infoObjs.Add(mesh);
			}
		}
		for(int i = 0; i < Map.MAX_NUM; i++)
		{
			tk2dSprite mesh = infoObjs[i];

			// A cell uses the normal sprite once the theme's best level or the current level
			// passes it; with maxLevels[idx] 3 and Map level 2, cell 2 gives info_02 and cell 4
			// gives info_04 1.
			string postfix = User.Instance.maxLevels[idx] > i || Map.Instance.level > i ? string.Empty : " 1";
			mesh.SetSprite(SCs[idx].spriteCollection, string.Format("info_{0:D2}{1}", i, postfix));
		}

		helpTitleSprite.SetSprite (SCs [idx].spriteCollection, "info_title"); 
	}
	
	void ShowRate()
	{
	}
	
	/// <summary>
	/// Hides every popup, shows this one with a 0.1 s scale-up from 0.8, records it as curPopup and
	/// hides the play buttons; isPopupOpen turns true 0.5 s later.
	/// </summary>
	void OpenPopup(GameObject popupObject)
	{
		foreach(GameObject obj in popups)
		{
			obj.SetActive(false);
		}
		
		popupObject.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		popupObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);

		popupObject.SetActive(true);
		
		curPopup = popupObject;

		optionButtonObject.gameObject.SetActive(false);
		helpButtonObject.gameObject.SetActive(false);

		Invoke("_OpenPopup", 0.5f);
	}

	void _OpenPopup()
	{
		isPopupOpen = true;
	}
	
	/// <summary>
	/// Ignored until isPopupOpen is set. prevPopup works as a one-level back stack: when set it is
	/// shown again and cleared; otherwise the buttons return, credit and option go back to play,
	/// and a result starts a new game.
	/// </summary>
	void ClosePopup()
	{
        Util.d("ClosePopup");
		if(!isPopupOpen)
		{
			return;
		}
		
		foreach(GameObject obj in popups)
		{
			obj.SetActive(false);
		}
		
		if(prevPopup)
		{
			prevPopup.SetActive(true);
			curPopup = prevPopup;
			prevPopup = null;
		}
		else
		{
			optionButtonObject.gameObject.SetActive(true);
			helpButtonObject.gameObject.SetActive(true);
			
			isPopupOpen = false;
			if(state == STATE.ST_CREDIT || state == STATE.ST_OPTION)
			{
				state = STATE.ST_PLAY;
			}
			else if(state == STATE.ST_RESULT)
			{
				
				// Called with state still ST_RESULT, so StartPlay's guard passes without force.
				_StartPlay(false);
			}
		}
	}
	
	/// <summary>
	/// Saves user data, options and PlayerPrefs before the app exits, then releases the native hub
	/// when it exists.
	/// </summary>
	void OnApplicationQuit()
	{
		User.Instance.SaveData();
		RuntimeUtil.Instance.Save();
		PlayerPrefs.Save();
		
		if(AndroidHub.Instance)
		{
			AndroidHub.Instance.Release ();
		}
	}
	
	/// <summary>
	/// ClosePopup leaves state at ST_PLAY, so the restart needs force to get past StartPlay's
	/// guard.
	/// </summary>
	public void OnRestartYesClick()
	{
		Util.d("OnRestartYesClick");
		
		RuntimeUtil.Instance.PlaySound(soundButton);

		ClosePopup();
		_StartPlay(true);
	}
	
	public void OnMenuClick()
	{
		Util.d("OnMenuClick");
		
		RuntimeUtil.Instance.PlaySound(soundButton);

		ClosePopup();
		ShowMenu(themeIdx);
	}
	
	public void OnQuitYesClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);

		Application.Quit();
	}
	
	public void OnQuitNoClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);

		ClosePopup();
	}

	/// <summary>
	/// Logs the target as an event when the native hub exists, then opens the store page; the
	/// FromResult variants log with a "url_result" prefix so result-screen clicks are counted
	/// apart.
	/// </summary>
	public void OnTapSpaceClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) {
			AndroidHub.Instance.LogEvent(string.Format("url {0}", "https://play.google.com/store/apps/details?id=com.lorrotia.game.tapspace"));
		}
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.lorrotia.game.tapspace");
	}
	
	public void OnTapSpaceClickFromResult()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) {
			AndroidHub.Instance.LogEvent(string.Format("url_result {0}", "https://play.google.com/store/apps/details?id=com.lorrotia.game.tapspace"));
		}
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.lorrotia.game.tapspace");
	}

	public void OnIagClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) {
			AndroidHub.Instance.LogEvent(string.Format("url {0}", "http://belmetix.com"));
		}
		
		Application.OpenURL("http://belmetix.com");
	}
	
	public void OnCreviceClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) {
			AndroidHub.Instance.LogEvent(string.Format("url {0}", "https://play.google.com/store/apps/details?id=com.belmetix.crevicehero"));
		}
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.belmetix.crevicehero");
	}
	
	public void OnCreviceClickFromResult()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) {
			AndroidHub.Instance.LogEvent(string.Format("url_result {0}", "https://play.google.com/store/apps/details?id=com.belmetix.crevicehero"));
		}
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.belmetix.crevicehero");
	}
	
	/// <summary>
	/// Saves the new language and re-skins every language sprite through UpdateLang.
	/// </summary>
	public void OnLangClick()
	{
		// Language 0 becomes 1, and any other value becomes 0.
		int lang = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_LANG);
		if(lang == 0)
		{
			lang = 1;
		}else {
			lang = 0;
		}
		
		RuntimeUtil.Instance.Set(RuntimeUtil.OPT_LANG, lang);

		UpdateLang ();
	}
	
	/// <summary>
	/// Toggles the music, saves the option and resets the button sprite; that reset drops any "_ko"
	/// suffix, so the language suffix is applied again afterwards.
	/// </summary>
	public void OnSoundClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);

		bool isSoundOn = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_SOUND) == 1;
		
		isSoundOn = !isSoundOn;
		
		if(isSoundOn)
		{
			if(!GetComponent<AudioSource>().isPlaying)
			{
				GetComponent<AudioSource>().Play();
			}
		}else {
			GetComponent<AudioSource>().Stop();
		}
		
		RuntimeUtil.Instance.Set(RuntimeUtil.OPT_SOUND, isSoundOn ? 1 : 0);
		
		optionSoundObject.GetComponent<tk2dSprite>().SetSprite(isSoundOn ? "button_sound_on" : "button_sound_off");

		int lang = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_LANG);
		UpdateLangSprite (lang, optionSoundObject);
	}

	public void OnNoAdsClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) 
		{
			AndroidHub.Instance.TryBuy("knight_item_no_ads");
		}
	}

	public void OnCreditClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		ShowCredit();
	}

	public void OnRestorePurchaseClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) 
		{
			AndroidHub.Instance.RestoreCompletedTransactions();
		}
	}
	
	/// <summary>
	/// The share handlers do nothing until a screenshot exists, and their text includes the current
	/// score.
	/// </summary>
	public void OnTwitterClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(screenShot != null)
		{
			string txt = string.Format("I scored {0} http://belmetix.com/templar #templar2048", Map.Instance.score.ToString());
			
			SPShareUtility.TwitterShare (txt, screenShot);
		
			if(AndroidHub.Instance) {
				AndroidHub.Instance.LogEvent("share_twitter");
			}
		}
		
	}
	
	public void OnFbClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);

		if(screenShot != null)
		{
			string txt = string.Format("I scored {0} http://belmetix.com/templar #templar2048", Map.Instance.score.ToString());

			SPShareUtility.FacebookShare (txt, screenShot);
			
			if(AndroidHub.Instance) {
				AndroidHub.Instance.LogEvent("share_fb");
			}
		}

	}
	
	public void OnShareClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);

		if(screenShot != null)
		{
			string txt = string.Format("I scored {0} http://belmetix.com/templar #templar2048", Map.Instance.score.ToString());
			
			SPShareUtility.ShareMedia ("Templar 2048", txt, screenShot);
				
			if(AndroidHub.Instance) {
				AndroidHub.Instance.LogEvent("share_native");
			}
		}
	}
	
	public void OnOptionClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		ShowOption();
	}

	public void OnLeaderboardClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		OnLeaderboardButton ();
	}

	public void OnAchievementClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		OnAchievementButton ();
	}

    /// <summary>
    /// Takes the gold only if the balance covers it, then marks the theme open and refreshes the
    /// menu and banner; OnPlayClick calls it only after the same balance check passes.
    /// </summary>
    void Unlock(int _themeIdx, int gold)
	{
		if(User.Instance.GetGold() >= gold)
		{
			User.Instance.UseGold(gold);
			goldText.text = User.Instance.GetGold().ToString();
		}

		playSprite.SetSprite("play");
		User.Instance.themeOpen[_themeIdx] = 1;
		menuGoldSprite.gameObject.SetActive(false);
		menuLevelText.text = string.Format("{0}/{1}", User.Instance.maxLevels[_themeIdx], Map.MAX_NUM);
		
		banners[_themeIdx].UpdateTheme ();
		if(AndroidHub.Instance)
		{
			AndroidHub.Instance.LogEvent(string.Format("unlock_theme {0}", _themeIdx));
		}
	}
	/// <summary>
	/// The same unlock as Unlock but without gold, called after a purchase succeeds.
	/// </summary>
	void UnlockByCash(int _themeIdx)
	{
		Util.d("UnlockByCash " + _themeIdx);

		playSprite.SetSprite("play");
		User.Instance.themeOpen[_themeIdx] = 1;
		menuGoldSprite.gameObject.SetActive(false);
		menuLevelText.text = string.Format("{0}/{1}", User.Instance.maxLevels[_themeIdx], Map.MAX_NUM);

		banners[_themeIdx].UpdateTheme ();
		if(AndroidHub.Instance)
		{
			AndroidHub.Instance.LogEvent(string.Format("unlock_theme_cash {0}", _themeIdx));
		}
	}

    /// <summary>
    /// For an open theme, switches to the picked theme and starts play, reporting its story
    /// achievement once per session; any exception from that report is ignored. A locked theme with
    /// a BUY_GOLD of -1 starts a store purchase, and any other price is paid in gold.
    /// </summary>
    public void OnPlayClick()
    {
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(User.Instance.themeOpen[themeIdx] == 1)
		{
			ChangeStory(nextThemeIdx);
			ClosePopup();
			StartPlay(true);
			
			try
			{
				if(IsGameCenter() && !storyAchDone[themeIdx])
				{
					string achId = GameConfig.ACH_STORY[themeIdx];
					if(achId != null)
					{
						
						Social.ReportProgress(achId, 100, (bool success1) => {});
						storyAchDone[themeIdx] = true;
					}
				}
			}
			catch(Exception) {
				
			}
		}
		else {
			if(GameConfig.BUY_GOLD[themeIdx] == -1)
			{
				if(AndroidHub.Instance && GameConfig.THEME_SKUS[themeIdx] != null) 
				{
					AndroidHub.Instance.TryBuy(GameConfig.THEME_SKUS[themeIdx]);
				}
			}
			else
			{
				if(User.Instance.GetGold() >= GameConfig.BUY_GOLD[themeIdx])
				{
					Unlock(themeIdx, GameConfig.BUY_GOLD[themeIdx]);					
				}
				else
				{
					lackGoldObj.SetActive(true);
					StartCoroutine(Fade(lackGoldObj));
				}
			}
		}
    }
	
	/// <summary>
	/// Hides every menu widget, then shows the ones for this theme: play and progress when open, or
	/// buy with a price in cash or gold. -1 only flashes the coming-soon notice and returns without
	/// changing theme.
	/// </summary>
	public void OnStoryClick(int themeIdx)
	{
        nextThemeIdx = themeIdx;
		playSprite.gameObject.SetActive(false);
		commingObj.SetActive(false);
		menuGoldSprite.gameObject.SetActive(false);
		menuLevelText.gameObject.SetActive(false);
		lackGoldObj.SetActive(false);

		if(themeIdx == -1)
		{
			commingObj.SetActive(true);
			StartCoroutine(Fade(commingObj));

			return;
		}
		
		
		if(User.Instance.themeOpen[themeIdx] == 1)
		{
			playSprite.gameObject.SetActive(true);
			playSprite.SetSprite("play");
			menuLevelText.gameObject.SetActive(true);
			menuLevelText.text = string.Format("{0}/{1}", User.Instance.maxLevels[themeIdx], Map.MAX_NUM);
		}
		else
		{
			playSprite.gameObject.SetActive(true);
			playSprite.SetSprite("buy");
			menuGoldSprite.gameObject.SetActive(true);
			
			if(GameConfig.BUY_GOLD[themeIdx] == -1)
			{
				menuGoldSprite.SetSprite("icon_cash");
				
				int lang = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_LANG);
				if(lang == 0){
					menuGoldText.text = "$1";
				}else{
					menuGoldText.text = "$1";
				}
			}
			else
			{
				menuGoldSprite.SetSprite("icon_gold");
				menuGoldText.text = GameConfig.BUY_GOLD[themeIdx].ToString();
			}
		}
		
		
		foreach(Banner banner in banners)
		{
			banner.SetSelect(banner.themeIdx == themeIdx);
		}

		// Switching here lets the menu preview the picked theme's art and music.
		ChangeStory (themeIdx);
	}
	
    public void OnRestartClick()
    {
		RuntimeUtil.Instance.PlaySound(soundButton);
		ShowRestart();
    }

	public void OnHelpClick()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		ShowHelp(themeIdx);
	}

	/// <summary>
	/// Remembers the current popup so closing the help returns to it.
	/// </summary>
	public void OnInfoClick(int _themeIdx)
	{
		RuntimeUtil.Instance.PlaySound(soundButton);

		prevPopup = curPopup;
		ShowHelp (_themeIdx);
	}
	
	//=============================================
	public void OnDarkClick()
	{
		Util.d ("OnDarkClick");
		ClosePopup();
	}
	
	/// <summary>
	/// Restored, bought and owned items map the same way: the no-ads item sets the flag and the
	/// witch item opens theme 3, and data is saved once at the end.
	/// </summary>
	private void OnRestoreItem(string sku) {
		Util.d ("OnRestoreItem " + sku);
		
		if(sku.Equals("knight_item_no_ads"))
		{
			User.Instance.SetAdsRemoved(true);			
			OnAdsRemoved();
		}
		else if(sku.Equals("theme_witch")) 
		{
			User.Instance.themeOpen[3] = 1;
		}
		
		User.Instance.SaveData();
	}
	
	private void OnBuyItem(string sku) {
		Util.d ("OnBuyItem " + sku);

		if(sku.Equals("knight_item_no_ads"))
		{
			User.Instance.SetAdsRemoved(true);			
			OnAdsRemoved();
		}
		else if(sku.Equals("theme_witch")) 
		{
			User.Instance.themeOpen[3] = 1;
			// Only a new purchase also refreshes the menu UI through UnlockByCash.
			UnlockByCash(3);
		}
		
		User.Instance.SaveData();
	}
	
	private void OnCheckBuyItem(string[] skuList) {
		foreach(string sku in skuList) 
		{
			Util.d ("OnCheckBuyItem " + sku);
			if(sku.Equals("knight_item_no_ads"))
			{
				User.Instance.SetAdsRemoved(true);			
				OnAdsRemoved();
			}
			else if(sku.Equals("theme_witch")) 
			{
				User.Instance.themeOpen[3] = 1;
			}
		}
		User.Instance.SaveData();
	}
	
	private void OnAdsRemoved()
	{
	}

	bool IsTitleLoaded()
	{
		if (AndroidHub.Instance != null &&
			AndroidHub.Instance.IsBillDone())
		{
			return true;
		}
		
		return true;
	}

	/// <summary>
	/// A gpsLoginState of 2 skips sign-in; otherwise success stores 1 and failure stores 2, and the
	/// flag is set either way.
	/// </summary>
	void InitGooglePlay()
	{
		if(User.Instance.gpsLoginState != 2)
		{
			InitService(() => {
				isGooglePlayInited = true;
				User.Instance.gpsLoginState = 1;
			},
			() => {
				isGooglePlayInited = true;
				User.Instance.gpsLoginState = 2;
			});
		}else{
			isGooglePlayInited = true;
		}
	}

	/// <summary>
	/// Reads the sign-in state of the active social platform.
	/// </summary>
	public static bool IsAuthenticated {
		get {
			return Social.Active.localUser.authenticated;
		}
	}

	public void OnGooglePlayButton()
	{
		if (GameConfig.useGA) {
			if(IsAuthenticated)
			{
				Util.d("already login");
			}
			else
			{
				InitService (() => {
				}, () => {
				});
			}
		}
		
	}

	/// <summary>
	/// When not signed in, signs in first and opens the leaderboard from the success callback; the
	/// cast needs Google Play Games to be the active platform.
	/// </summary>
	void OnLeaderboardButton ()
	{
		if (GameConfig.useGA) {
			if (IsAuthenticated) {
				Util.d ("auth ok, show Leaderboard");
				
				((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI ("LEADERBOARD_ID");
			}
			else
			{
				InitService (()=> {
					Util.d ("... show Leaderboard");
					
					User.Instance.gpsLoginState = 1;
					((GooglePlayGames.PlayGamesPlatform)Social.Active).ShowLeaderboardUI ("LEADERBOARD_ID");
				}, () => {
					
				});
			}
		}
	}

	void OnAchievementButton()
	{
		if (GameConfig.useGA) {
			if (IsAuthenticated) {
				Social.ShowAchievementsUI ();
			}
			else
			{
				InitService (()=> {
					User.Instance.gpsLoginState = 1;
					Social.ShowAchievementsUI ();
				}, () => {
				});
			}
		}
	}
	
	/// <summary>
	/// Runs only when the rewarded zone is ready; only a Finished result grants ADS_GOLD, saves it
	/// and ends the ad button's state.
	/// </summary>
	public void OnResultAdsButton()
	{
		if(Advertisement.IsReady("rewardedVideoZone")) {
			
			adsLinkObject.OnAdsStart();
			Advertisement.Show ("rewardedVideoZone", new ShowOptions {

				resultCallback = result => {
					if(result == ShowResult.Finished) {
						User.Instance.AddGold(GameConfig.ADS_GOLD);
						goldText.text = User.Instance.GetGold().ToString();
						User.Instance.SaveData();

						adsLinkObject.OnAdsEnd();
						
						RuntimeUtil.Instance.PlaySound(soundGift);
					
						if(AndroidHub.Instance) {
							AndroidHub.Instance.LogEvent(string.Format("adsgold {0}", GameConfig.ADS_GOLD));
						}
					}
				}
			});
		}
	}

	/// <summary>
	/// Uses the game id ShowLink stored, so the linked game matches the image shown.
	/// </summary>
	public void OnResultGameLink()
	{
		if(linkID == LINK_TAP)
		{
			OnTapSpaceClickFromResult();
		}else if(linkID == LINK_CREVICE)
		{
			OnCreviceClickFromResult();
		}
	}
	
	/// <summary>
	/// Marking the app rated makes ShowLink show the gift instead of the rate link from then on.
	/// </summary>
	public void OnRateButton()
	{
		RuntimeUtil.Instance.PlaySound(soundButton);
		
		if(AndroidHub.Instance) {
			AndroidHub.Instance.LogEvent(string.Format("url {0}", "https://play.google.com/store/apps/details?id=com.belmetix.knight"));
		}
		
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.belmetix.knight");
		User.Instance.SetRated(true);
	}
	
	/// <summary>
	/// Maps a theme link to theme index 1, 2 or 3 and opens the menu on it; any other id is
	/// ignored.
	/// </summary>
	public void OnThemeLink()
	{
		int themeIdx = -1;
		if(linkID == LINK_TH_ORC) 
		{
			themeIdx = 1;
		}
		else if(linkID == LINK_TH_PRINCESS) 
		{
			themeIdx = 2;
		}
		else if(linkID == LINK_TH_WITCH) 
		{
			themeIdx = 3;
		}
		
		if(themeIdx >= 0) {
			ShowMenu(themeIdx);
		}
	}
	
	/// <summary>
	/// The gift gold is not saved here; the next SaveData, such as at the end of a game or on quit,
	/// stores it.
	/// </summary>
	public void OnGiftButton()
	{
		giftLinkObject.OnClick ();
		User.Instance.AddGold (GameConfig.GIFT_GOLD);
		RuntimeUtil.Instance.PlaySound(soundGift);
		goldText.text = User.Instance.GetGold ().ToString ();
	}
	
	/// <summary>
	/// Activates Play Games and starts sign-in. On failure callbackFail runs, or callbackSuccess
	/// when callbackFail is null; with useGA off the failure path runs at once.
	/// </summary>
	public void InitService(ApiInitCallback callbackSuccess, ApiInitCallback callbackFail)
	{
		if(GameConfig.useGA)
		{
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate();
			
			Util.d ("google play Init");
			
			Social.localUser.Authenticate((bool success) => {
				if (success)
				{
					Util.d ("google play auth ok");
					
					callbackSuccess();
				}
				else
				{
					Util.d ("google play auth fail");
					
					if(callbackFail == null)
					{
						callbackSuccess();
					}else{
						callbackFail();
					}
				}
			});
		}else
		{
			Util.d ("GameConfig.useGA = false");
			if(callbackFail == null)
			{
				callbackSuccess();
			}else{
				callbackFail();
			}
		}
	}


	/// <summary>
	/// Set by TakeScreenShot and read by the share handlers.
	/// </summary>
	[HideInInspector]
	public Texture2D screenShot;

	/// <summary>
	/// Screens that Update dispatches on; ST_SHARE has an empty handler.
	/// </summary>
	public enum STATE {
		ST_TITLE,
		ST_RESULT,
		ST_CREDIT,
		ST_OPTION,
		ST_PLAY,
		ST_SHARE,
		ST_MENU
	}

	/// <summary>
	/// After 0.8 s it waits for the end of the frame, when ReadPixels can read the finished frame.
	/// </summary>
	public IEnumerator TakeScreenShot()
	{
		yield return new WaitForSeconds (0.8f);
		
		yield return new WaitForEndOfFrame ();
		
		
		// Captures the full screen starting at the bottom-left corner.
		int clipWidth = Screen.width;
		int clipHeight = Screen.height;
		int clipX = 0;
		int clipY = 0;
		
		// A full-screen RGB texture with no mipmaps. It replaces any earlier shot, which is
		// destroyed first, and the share handlers send nothing while it is still null.
		if (screenShot != null)
			Destroy (screenShot);
		screenShot = new Texture2D (clipWidth, clipHeight, TextureFormat.RGB24, false);
		
		// Read screen contents into the texture
		screenShot.ReadPixels (new Rect (clipX, clipY, clipWidth, clipHeight), 0, 0);
		screenShot.Apply ();
		
		Util.d ("TakeScreenShot");
	}
	
	/// <summary>
	/// True only outside the editor, with useGA on and a signed-in user.
	/// </summary>
	public bool IsGameCenter ()
	{
		if (Application.isEditor) {
			return false;
		}
		if (GameConfig.useGA == false) {
			return false;
		}
		
		if (IsAuthenticated) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Language 0 strips a trailing "_ko" from the sprite name and any other value appends it, so
	/// button_sound_on becomes button_sound_on_ko; a null object or one without a sprite is left
	/// alone.
	/// </summary>
	public void UpdateLangSprite(int lang, GameObject obj)
	{
		if(obj == null)
		{
			return;
		}
		tk2dSprite sprite = obj.GetComponent<tk2dSprite>();
		if(sprite != null)
		{
			string spriteName = sprite.GetCurrentSpriteDef().name;
			
			if(lang == 0)
			{
				if(spriteName.EndsWith("_ko"))
				{
					int idx = spriteName.LastIndexOf("_ko");
					
					spriteName = spriteName.Substring(0, idx);
					
					sprite.SetSprite(spriteName);
				}
			}
			else {
				if(!spriteName.EndsWith("_ko"))
				{
					spriteName += "_ko";
					
					sprite.SetSprite(spriteName);
				}
			}
		}
	}

	/// <summary>
	/// Applies the saved language to the listed objects and to each banner's info object.
	/// </summary>
	void UpdateLang()
	{
		int lang = RuntimeUtil.Instance.Get(RuntimeUtil.OPT_LANG);
		
		Util.d ("UpdateLang " + lang);

		foreach(GameObject langObj in langObjs)
		{
			UpdateLangSprite(lang, langObj);
		}

		foreach(Banner banner in banners)
		{
			UpdateLangSprite(lang, banner.infoObj);
		}
	}
	

	/// <summary>
	/// Loads a bundled text asset, logs its length and bytes, then decrypts it with the key and IV
	/// taken as UTF-8 bytes and logs the result.
	/// </summary>
	void LoadConfig()
	{
		string Key = "YOUR_AES_KEY_16B";
		string IV = "YOUR_AES_IV_16B_";
		
		TextAsset mapData = Resources.Load("logo.png") as TextAsset;
		
		Stream sr = new MemoryStream(mapData.bytes);
		
		BinaryReader br = new BinaryReader(sr);
		
		using (RijndaelManaged myRijndael = new RijndaelManaged())
		{
			int len = (int)sr.Length;
			
			Debug.Log(len);
			
			byte[] txtIn = br.ReadBytes(len);
			
			for(int i = 0; i < txtIn.Length; i++)
			{
				Debug.Log(txtIn[i]);
			}

			Debug.Log(System.Text.Encoding.Default.GetString(txtIn));
			
			string txtRaw = DecryptStringFromBytes(txtIn, System.Text.Encoding.UTF8.GetBytes(Key), System.Text.Encoding.UTF8.GetBytes(IV));
			
			Debug.Log(txtRaw);
		}
	}
	
	/// <summary>
	/// Uses RijndaelManaged's defaults, CBC mode with PKCS7 padding; the key must be 16, 24 or 32
	/// bytes and the IV 16, or the setters throw. The decrypted bytes are read back as text through
	/// a StreamReader.
	/// </summary>
	static string DecryptStringFromBytes(byte[] cipherText, byte[] Key, byte[] IV)
	{
		// Declare the string used to hold
		// the decrypted text.
		string plaintext = null;
		
		// Create an RijndaelManaged object
		// with the specified key and IV.
		using (RijndaelManaged rijAlg = new RijndaelManaged())
		{
			rijAlg.Key = Key;
			rijAlg.IV = IV;
			
			ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);
			
			Debug.Log(cipherText.Length);
			
			using (MemoryStream msDecrypt = new MemoryStream(cipherText))
			{
				using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
				{
					// Read the decrypted bytes from the decrypting stream
					// and place them in a string.
					using (StreamReader srDecrypt = new StreamReader(csDecrypt))
					{
						plaintext = srDecrypt.ReadToEnd();
					}
				}
			}
		}
		
		return plaintext;
	}
	
	/// <summary>
	/// Alpha drops by 0.2 every 0.2 s from 1 until it goes below 0, about a second, then the object
	/// is deactivated; the colour is set to white with that alpha, replacing any tint.
	/// </summary>
	private IEnumerator Fade(GameObject obj)
	{
		float alpha = 1.0f;
		tk2dSprite mesh = obj.GetComponent<tk2dSprite>();
		
		while(alpha >= 0)
		{
			mesh.color = new Color(1,1, 1, alpha);
			alpha -= 0.2f;
			
			yield return new WaitForSeconds(0.2f);
		}
		
		obj.SetActive (false);
		
		yield return null;
	}

	//================================================
	public static GameController Instance;
	
	/// <summary>
	/// Current screen that Update dispatches on.
	/// </summary>
	private STATE state;
	private STATE prevState;
	
	/// <summary>
	/// curPopup is the popup on screen, and prevPopup the one ClosePopup shows again instead of
	/// returning to play.
	/// </summary>
	private GameObject curPopup;
	private GameObject prevPopup;
	
	/// <summary>
	/// Set by _OpenPopup half a second after OpenPopup and cleared when ClosePopup returns to play.
	/// </summary>
	private bool isPopupOpen;
	
	/// <summary>
	/// Help grid sprites, created on the first ShowHelp.
	/// </summary>
	private List<tk2dSprite> infoObjs;
	private bool isShowRateAppear;
}
