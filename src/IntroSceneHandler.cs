/*
 * Drives the difficulty menu. On entering the scene, it unlocks every lower difficulty once expert
 * is unlocked. It then refreshes each button's label, its lock or pause icon and its first-time
 * glow, and places the decorations to suit the screen aspect. A button click goes through
 * PlayGame: it resumes the saved game at that difficulty, asks before starting a new game when a
 * saved game at another difficulty exists, or shows a lock popup. StartNewGame blocks the screen
 * until Sudoku reports the puzzle is generated, then switches scenes, and StopBlink clears all
 * glows on entering and leaving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PriveLio;
using QQWing;
using Holoville.HOTween;

public class IntroSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	private enum SUDOKU_LEVEL
	{
		FLASH,
		EASY,
		NORMAL,
		HARD,
		EXPERT,
		MAX_COUNT
	}
	
	[SerializeField] private Camera cam;
	
	/// <summary>
	/// These are inspector-assigned references to the play-menu buttons. StopBlink and
	/// UpdatePlayMenus dereference every button and glow through them.
	/// </summary>
	[SerializeField] private stForm F;
	[Serializable]
	public class stForm
	{
		public GameObject self;

		// PlayMenus
		public stPlayMenus playMenus;
	}

	public GameObject diary;
	
	public GameObject decoLeaf;
	
	[Serializable]
	public class stPlayMenus
	{
		public GameObject self;
		
		public stFlashBTN flashBTN;
		
		public stEasyBTN easyBTN;
		
		public stNormalBTN normalBTN;
		
		public stHardBTN hardBTN;
		
		public stExpertBTN expertBTN;
	}
	
	[Serializable]
	public class stFlashBTN
	{
		public GameObject self;
		
		public tk2dSprite icon;
		
		public tk2dSprite text;
	}
	
	[Serializable]
	public class stEasyBTN
	{
		public GameObject self;
		
		public tk2dSprite icon;
		
		public tk2dSprite text;
	}
	
	[Serializable]
	public class stNormalBTN
	{
		public GameObject self;
		
		public tk2dSprite icon;
		
		public tk2dSprite text;
		
		public GameObject glow;
	}
	
	[Serializable]
	public class stHardBTN
	{
		public GameObject self;
		
		public tk2dSprite icon;
		
		public tk2dSprite text;
		
		public GameObject glow;
	}
	
	[Serializable]
	public class stExpertBTN
	{
		public GameObject self;
		
		public tk2dSprite icon;
		
		public tk2dSprite text;
		
		public GameObject glow;
	}

	private Sequence seqBounceMenu;
	
	/// <summary>
	/// The array is sized by the count sentinel, so it has one slot per level declared before
	/// MAX_COUNT, five in all.
	/// </summary>
	private Record[] records = new Record[(int)SUDOKU_LEVEL.MAX_COUNT];

	/////////////  UNITY  ///////////////
	public void DoDataExchange ()
	{
	}
	
	public void OnEnterScene (object param)
	{
		// Glows are cleared first, so UpdatePlayMenus below only has to turn on the glows that
		// still apply.
		StopBlink();
		
		// 익스퍼트 이하의 보상을 받지 못했을 경우,
		var record = new Record(SudokuBoard.DIFFICULTY.EXPERT);
		// Once expert is unlocked, the loop walks the integer values from 0 up to one below
		// EXPERT's value, casts each one to DIFFICULTY and unlocks its record.
		if(record.Unlocked) 
		{
			for(int i=0; i<(int)SudokuBoard.DIFFICULTY.EXPERT; ++i) 
			{					
				var dif = (SudokuBoard.DIFFICULTY)i;
				new Record(dif).Unlock();
			}
		} 
		
		// Menus are refreshed after the unlock pass, so newly unlocked levels already show without
		// a lock icon.
		UpdatePlayMenus();
		SetUI();
	}
	
	public void OnLeaveScene ()
	{
		StopBlink();
	}
	
	/////////////  Callback  ///////////////
	void OnEscape ()
	{
		Scene.ShowPopup("ExitPopup", null, null);
	}

	private void SetUI()
	{
		// aspect is width over height. A 3:4 screen gives 0.75 and takes the first layout, while a
		// 9:16 screen gives 0.5625 and takes the second, lower layout.
		if(cam.aspect>0.6)
		{
			diary.transform.localPosition = new Vector3(-2,-590,-2);
			decoLeaf.transform.localPosition = new Vector3(0,-947,-5);
		}
		else
		{
			diary.transform.localPosition = new Vector3(0,-628,-2);
			decoLeaf.transform.localPosition = new Vector3(0,-978,-5);
		}
	}
	
	private void StopBlink()
	{
		F.playMenus.normalBTN.glow.SetActive(false);
		F.playMenus.hardBTN.glow.SetActive(false);
		F.playMenus.expertBTN.glow.SetActive(false);
		
		F.playMenus.normalBTN.glow.StopBlink();
		F.playMenus.hardBTN.glow.StopBlink();
		F.playMenus.expertBTN.glow.StopBlink();
	}

	IEnumerator StartNewGame (SudokuBoard.DIFFICULTY difficulty)
	{ 
		// Input stays blocked from here until Sudoku.Generated turns true. If it never does, the
		// screen stays blocked.
		Scene.BlockWithMsg("loading", Scene.SceneCamera);
		
		// 새로운 퍼즐 시작
		Sudoku.Generate (difficulty);
		// wait to generate a puzzle
		while (!Sudoku.Generated) {
			// Yielding 0 waits one frame, so Generated is polled once per frame.
			yield return 0;
		}
		
		Scene.UnBlock(Scene.SceneCamera);

		Scene.ChangeTo ("PuzzlePlayScene", GAME_MODE.NEW);
	}
	
	private void PlayGame (SudokuBoard.DIFFICULTY diff)
	{
		var record = new Record (diff);
		if (record.Unlocked) 
		{
			// Playing an unlocked level clears its first-time flag, and that is what stops
			// UpdatePlayMenus from lighting this level's glow again.
			if (diff == SudokuBoard.DIFFICULTY.NORMAL && Option.IsFirstNormal) {
				Option.IsFirstNormal = false;
			}
			if (diff == SudokuBoard.DIFFICULTY.HARD && Option.IsFirstHard) {
				Option.IsFirstHard = false;
			}
			if (diff == SudokuBoard.DIFFICULTY.EXPERT && Option.IsFirstExpert) {
				Option.IsFirstExpert = false;
			}

			//저장된 게임이 선택한 난이도의 게임과 같다면 
			if (Sudoku.SavedGameDifficulty == diff) {
				Scene.ChangeTo ("PuzzlePlayScene", GAME_MODE.RESUME);
			}
			//저장된 게임이 있지만 선택한 난이도가 아니라면
			else if (Sudoku.HasSavedGame) {
				// A true result starts a new game at the chosen difficulty, and false leaves the
				// menu as it is.
				Scene.ShowPopup( "ResumePopup", null, delegate(object result) {
					if((bool)result) 
					{
						StartCoroutine(StartNewGame(diff));
					}
					else
					{
						//do nothing but still exist main menu
						return;
					}
				});
			} else {
				StartCoroutine(StartNewGame(diff));
			}
		} else {
			// The difficulty's name, such as HARD, is passed to the lock popup as its parameter.
			Scene.ShowPopup("LockPopup", diff.ToString(), null);
		}
	}
	
	public void UpdateMenu (tk2dSprite icon, tk2dSprite text, SudokuBoard.DIFFICULTY diff)
	{
		var record = new Record (diff);
		// Sprite names come from the lowercased enum name: HARD gives "hard" when unlocked and
		// "hard_dimd" when locked.
		var textForm = diff.ToString ().ToLower ();
		if (record.Unlocked)
		{
			text.spriteName = textForm;
			// An unlocked level shows the pause icon only when the saved game is at this
			// difficulty, and otherwise hides the icon. A locked level always shows the lock icon
			// instead.
			if (Sudoku.SavedGameDifficulty == diff) {
				icon.gameObject.SetActive (true);
				icon.spriteName = "pause";
			} else {
				icon.gameObject.SetActive (false);
			}
		}
		else
		{
			text.spriteName = textForm+"_dimd";
			icon.gameObject.SetActive (true);
			icon.spriteName = "lock";
		} 			
	}

	private void UpdatePlayMenus ()
	{
		UpdateMenu (F.playMenus.flashBTN.icon, F.playMenus.flashBTN.text, SudokuBoard.DIFFICULTY.FLASH);
		UpdateMenu (F.playMenus.easyBTN.icon, F.playMenus.easyBTN.text, SudokuBoard.DIFFICULTY.EASY);
		UpdateMenu (F.playMenus.normalBTN.icon, F.playMenus.normalBTN.text, SudokuBoard.DIFFICULTY.NORMAL);
		UpdateMenu (F.playMenus.hardBTN.icon, F.playMenus.hardBTN.text, SudokuBoard.DIFFICULTY.HARD);
		UpdateMenu (F.playMenus.expertBTN.icon, F.playMenus.expertBTN.text, SudokuBoard.DIFFICULTY.EXPERT);

		// Each of the three blocks lights a glow only when four things hold: the first-time flag
		// is still set, the level is unlocked, its best time is zero, and the saved game is not at
		// that level. FLASH and EASY never get a glow.
		if( Option.IsFirstNormal )
		{
			//각 난이도 처음 한 번만 버튼 반짝거리는 글로우 표시
			var record = new Record (SudokuBoard.DIFFICULTY.NORMAL);
			if(record.Unlocked)
			{
				if( record.BestTime == 0f && Sudoku.SavedGameDifficulty!=SudokuBoard.DIFFICULTY.NORMAL )
				{
					F.playMenus.normalBTN.glow.SetActive(true);
					F.playMenus.normalBTN.glow.Blink(0.5f);
				}
			}
		}
		if( Option.IsFirstHard )
		{
			//각 난이도 처음 한 번만 버튼 반짝거리는 글로우 표시
			var record = new Record (SudokuBoard.DIFFICULTY.HARD);
			if(record.Unlocked)
			{
				if( record.BestTime == 0f && Sudoku.SavedGameDifficulty!=SudokuBoard.DIFFICULTY.HARD )
				{
					F.playMenus.hardBTN.glow.SetActive(true);
					F.playMenus.hardBTN.glow.Blink(0.5f);
				}
			}
		}
		if( Option.IsFirstExpert )
		{
			//각 난이도 처음 한 번만 버튼 반짝거리는 글로우 표시
			var record = new Record (SudokuBoard.DIFFICULTY.EXPERT);
			if(record.Unlocked)
			{
				if( record.BestTime == 0f && Sudoku.SavedGameDifficulty!=SudokuBoard.DIFFICULTY.EXPERT )
				{
					F.playMenus.expertBTN.glow.SetActive(true);
					F.playMenus.expertBTN.glow.Blink(0.5f);
				}
			}
		}
	}
	
	#region Form.PlayMenus
	
	void OnClick_Form_PlayMenus_FlashBTN ()
	{
		// PlayGame runs before LiveDifficulty is assigned, and the click sound plays whether or
		// not the level was locked.
		PlayGame( SudokuBoard.DIFFICULTY.FLASH );
		Sudoku.LiveDifficulty= SudokuBoard.DIFFICULTY.FLASH;
		Sound.Play("01-menu");
	}
	
	void OnClick_Form_PlayMenus_EasyBTN ()
	{
		PlayGame( SudokuBoard.DIFFICULTY.EASY );
		Sudoku.LiveDifficulty= SudokuBoard.DIFFICULTY.EASY;
		Sound.Play("01-menu");
	}
	
	void OnClick_Form_PlayMenus_NormalBTN ()
	{
		PlayGame( SudokuBoard.DIFFICULTY.NORMAL );
		Sudoku.LiveDifficulty= SudokuBoard.DIFFICULTY.NORMAL;
		Sound.Play("01-menu");
	}
	
	void OnClick_Form_PlayMenus_HardBTN ()
	{
		PlayGame( SudokuBoard.DIFFICULTY.HARD );
		Sudoku.LiveDifficulty= SudokuBoard.DIFFICULTY.HARD;
		Sound.Play("01-menu");
	}
	
	void OnClick_Form_PlayMenus_ExpertBTN ()
	{
		PlayGame( SudokuBoard.DIFFICULTY.EXPERT );
		Sudoku.LiveDifficulty= SudokuBoard.DIFFICULTY.EXPERT;
		Sound.Play("01-menu");
	}
	
	#endregion
	
	#region Form.GameMenus
	
	void OnClick_Form_GameMenus_ChangeLookBTN ()
	{
		Scene.ShowPopup( "SelectTheme", null, null);
		Sound.Play("01-menu");
	}
	
	void OnClick_Form_GameMenus_SettingBTN()
	{
		// The settings popup receives "IntroScene" as its parameter, while the theme and stats
		// popups get null.
		Scene.ShowPopup( "SettingPopup", "IntroScene", null );
		Sound.Play("01-menu");
	}
	
	void OnClick_Form_GameMenus_StatsBTN ()
	{
		Scene.ShowPopup( "StatsPopup", null, null );
		Sound.Play("01-menu");
	}
	
	#endregion

	#region 디버깅을 위한 함수들
	void OnClickLogo()
	{
	}
#endregion
}
