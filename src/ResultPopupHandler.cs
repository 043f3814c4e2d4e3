/*
 * End-of-game result popup. OnEnterPopup resets its per-visit flags, copies the outcome from
 * Sudoku into the labels, removes the saved game and pushes the buttons 70 units off their rest
 * positions with their colliders off. Invoke then plays the stamp at 1.0 s and slides the buttons
 * back at 1.3 s. When an ad is allowed it also shows an ad at 2.8 s, which re-enables the buttons.
 * Escape works only after the button slide ends. Main and Restart pass through ShowRatePopup
 * before changing scene, and wallet changes re-evaluate the adfree buttons.
 */
using UnityEngine;
using System.Collections;
using System;

public class ResultPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd 
{
    public GameObject btnMain;
    public GameObject btnMainIcon;
    public GameObject btnRestart;
    public GameObject btnRestartIcon;
    public GameObject btnAdfree;
    public GameObject btnAdfreeIcon;
    public GameObject btnAdfree2;
    public TextMesh difficulty;
    public TextMesh mistakes;
    public TextMesh scoreText;
    public TextMesh timeText;
    public TextMesh run;

    public tk2dSprite stamp;

    public GameObject newBestScore;
    public GameObject newBestTime;

    /// <summary>
    /// Tint for the mistakes and run labels when missCount is 3 or less; FAIL_COLOR is used above
    /// 3.
    /// </summary>
    readonly Color SUCCESS_COLOR = new Color32(156, 175, 13, 255);
    readonly Color FAIL_COLOR = new Color32(202, 34, 34, 255);
    Quaternion baseRotation;
    /// <summary>
    /// Set by the button sequence's OnComplete; OnEscape does nothing until it is true.
    /// </summary>
    bool isAnimationDone = false;

    /// <summary>
    /// Rest positions captured once in Awake; each entry starts the buttons 70 units to the right
    /// of these and ShowButtonAnimation tweens them back.
    /// </summary>
    Vector3 orgStampPos;
    Vector3 orgBtnMainPos;
    Vector3 orgBtnRestartPos;
    Vector3 orgBtnAdfreePos;

    /// <summary>
    /// Copied from Sudoku on entry and read again later by ShowRatePopup.
    /// </summary>
    int score;
    int topScore;
    int missCount;

    /// <summary>
    /// Blocks a second Restart click from starting another generation coroutine; cleared on each
    /// entry.
    /// </summary>
    bool isRestartClick = false;

    /// <summary>
    /// True only when not IsRich and BADManager allows "YTIME". It decides whether ShowAd is
    /// scheduled and whether SetEnableTouchTime or the ad callback enables the buttons.
    /// </summary>
    bool isPossibleAd = false;

    /// <summary>
    /// Seconds since the buttons began sliding in, summed in Update and logged by WriteDwattLog on
    /// Main or Restart.
    /// </summary>
    bool isRunUserTouchTime = false;
    float userTouchTime = 0f;

    void Awake()
    {
        orgStampPos = stamp.transform.localPosition;
        orgBtnMainPos = btnMain.transform.localPosition;
        orgBtnRestartPos = btnRestart.transform.localPosition;
        orgBtnAdfreePos = btnAdfree.transform.localPosition;
    }
	void Start()
	{
	}

    void Update()
    {
        if (isRunUserTouchTime)
        {
            userTouchTime += Time.deltaTime;
        }
    }


//////////////////////////////////////////////////////////////////////////
// Interface IPopup implements...
	public void DoDataExchange() { }

    public void OnEnterPopup(object param)
    {
        Sound.Play("14-popup");

        // Paired with the removal in OnLeavePopup; a purchase made while the popup is open calls
        // OnChangeInventoryCount to refresh the adfree buttons.
        PriveLio.Wallet.itemChangedCallback += OnChangeInventoryCount;

        // The popup object is reused between games, so every flag is reset here.
        isAnimationDone = false;
        isPossibleAd = false;
        isRestartClick = false;

        if (!PriveLio.Store.UncleBill.IsRich)
        {
            isPossibleAd = PriveLio.Context.BADManager.IsPossibleToShowAd("YTIME");
        }

        isRunUserTouchTime = false;
        userTouchTime = 0f;

        // button 이동
        Vector3 localPosition = orgBtnMainPos;
        // For example, a rest x of 100 starts the button at 170, and ShowButtonAnimation eases it
        // back to 100.
        localPosition.x += 70f;
        btnMain.transform.localPosition = localPosition;

        localPosition = orgBtnRestartPos;
        localPosition.x += 70f;
        btnRestart.transform.localPosition = localPosition;
        
        localPosition = orgBtnAdfreePos;
        localPosition.x += 70f;
        btnAdfree.transform.localPosition = localPosition;

		// stamp 초기화
        stamp.transform.localPosition = orgStampPos;
        // The stamp is reset to scale 1 and fully transparent so that ShowStampAnimation can grow
        // it in from scale 10 and fade it up.
        stamp.transform.localScale = Vector3.one;
        stamp.color = new Color(1, 1, 1, 0);

        // The buttons cannot be pressed until SetEnableTouchTime or the ShowAd callback turns
        // these colliders back on.
        btnMainIcon.collider.enabled = false;
        btnRestartIcon.collider.enabled = false;
        btnAdfreeIcon.collider.enabled = false;
        
        btnAdfree2.SetActive(false);

        // Invoke finds these methods by their string names, so renaming one stops it from being
        // called without any compile error.
        Invoke("ShowStampAnimation", 1.0f);
        Invoke("ShowButtonAnimation", 1.3f);
        
        if (isPossibleAd)
        {
            Invoke("ShowAd", 2.8f);
        }

        // Removed again in OnLeavePopup.
        Messenger.AddListener("ESCAPE", OnEscape);

        DWATTHelper.logEvent("stage", "end", Sudoku.Difficulty.ToString());

        Sudoku.IsComplete = true;

        // Any other DIFFICULTY value, such as UNKNOWN, leaves the previous text in place.
        switch (Sudoku.Difficulty) 
        {
            case QQWing.SudokuBoard.DIFFICULTY.FLASH : difficulty.text = "FLASH"; break;
            case QQWing.SudokuBoard.DIFFICULTY.EASY : difficulty.text = "EASY"; break;
            case QQWing.SudokuBoard.DIFFICULTY.NORMAL : difficulty.text = "NORMAL"; break;
            case QQWing.SudokuBoard.DIFFICULTY.HARD : difficulty.text = "HARD"; break;
            case QQWing.SudokuBoard.DIFFICULTY.EXPERT : difficulty.text = "EXPERT"; break;
        }

        missCount = Sudoku.MissCount;
        score = Sudoku.Score;
        topScore = Sudoku.TopScore;

		SetTextToTextMesh(mistakes, missCount.ToString());
		SetTextToTextMesh(scoreText, score.ToString());

		// For example, 125 seconds shows 00:02:05.
		TimeSpan ts = TimeSpan.FromSeconds(Sudoku.PlayTime);
		string result = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
		SetTextToTextMesh(timeText, result);

        Color color;

		// More than 3 mistakes is a fail: PrevRunCount is shown and both new-best badges are
		// hidden. At 3 or fewer, ties count as new bests, since the checks use <= and >=.
		if (missCount > 3) 
        {
			color = FAIL_COLOR;
			SetTextToTextMesh(run, Sudoku.PrevRunCount.ToString());

            newBestTime.SetActive(false);
            newBestScore.SetActive(false);
        }
        else 
        {
			color = SUCCESS_COLOR;
			SetTextToTextMesh(run, Sudoku.RunCount.ToString());

            if (Sudoku.PlayTime <= Sudoku.BestTime) 
                newBestTime.SetActive(true);
            else
                newBestTime.SetActive(false);

            if (Sudoku.Score >= Sudoku.TopScore)
                newBestScore.SetActive(true);
            else
                newBestScore.SetActive(false);
        }

		mistakes.color = color;
		run.color = color;

		// sprite
		stamp.spriteId = stamp.GetSpriteIdByName(missCount <= 3 ? "stamp_clear" : "stamp_fail");

        // 저장된 게임 데이터 삭제
        Sudoku.DeleteSavedGame();

        // Shows or hides the adfree buttons for the current IsRich state; OnChangeInventoryCount
        // calls this again on wallet changes.
        SetAdfree();
    }

    public void OnLeavePopup()
    {
        Sound.Play("14-popup");
        PriveLio.Wallet.itemChangedCallback -= OnChangeInventoryCount;

        Messenger.RemoveListener("ESCAPE", OnEscape);

        MakeZeroAlphaColor(difficulty, 1f);
		MakeZeroAlphaColor(mistakes);
		MakeZeroAlphaColor(scoreText);
		MakeZeroAlphaColor(timeText);
		MakeZeroAlphaColor(run);
		MakeZeroAlphaColor(stamp);
    }

	void OnEscape()
	{
        // Escape is ignored until the button sequence has finished, about 2.3 s after entry.
        if ( isAnimationDone ) 
        {
            Sound.Play("01-menu");
            Scene.ClosePopup();
            Scene.ChangeTo("IntroScene");
        }
	}

    void OnChangeInventoryCount(PriveLio.InventoryItem item, int count)
    {
        // A null item is ignored; any other wallet change re-evaluates the adfree buttons.
        if (item == null)
            return;

        SetAdfree();
    }

	void ShowButtonAnimation()
	{
        Sound.Play("17-stamp");

        // The touch timer starts as the buttons begin sliding in, not when they become pressable.
        SetEnableTouchTime();

        // Finishing any tween still running on these transforms keeps a repeated call from
        // stacking moves.
        Holoville.HOTween.HOTween.Complete(btnMain.transform);
        Holoville.HOTween.HOTween.Complete(btnRestart.transform);
        Holoville.HOTween.HOTween.Complete(btnAdfree.transform);

		var parms = new Holoville.HOTween.SequenceParms().OnComplete(delegate { isAnimationDone = true; });

        var seq = new Holoville.HOTween.Sequence(parms);
        // All three moves start at time 0 and last 1 s, so OnComplete fires 1.3 + 1.0 = 2.3 s
        // after entry.
        seq.Append(Holoville.HOTween.HOTween.To(btnMain.transform, 1.0f, new Holoville.HOTween.TweenParms().Prop("localPosition", orgBtnMainPos).Ease(Holoville.HOTween.EaseType.EaseOutBack)));
		seq.Insert(0, Holoville.HOTween.HOTween.To(btnRestart.transform, 1.0f, new Holoville.HOTween.TweenParms().Prop("localPosition", orgBtnRestartPos).Ease(Holoville.HOTween.EaseType.EaseOutBack)));
		seq.Insert(0, Holoville.HOTween.HOTween.To(btnAdfree.transform, 1.0f, new Holoville.HOTween.TweenParms().Prop("localPosition", orgBtnAdfreePos).Ease(Holoville.HOTween.EaseType.EaseOutBack)));
		seq.Play();
	}

	void ShowStampAnimation()
	{
		var delay = 0.3f;

		Holoville.HOTween.HOTween.Complete(stamp.transform);

		var seq = new Holoville.HOTween.Sequence();
		// A From tween, so the stamp starts at scale 10 and shrinks to its current scale of 1 over
		// 0.3 s while its colour goes from alpha 0 to white.
		var parms = new Holoville.HOTween.TweenParms().Prop("localScale", Vector3.one * 10f).Ease(Holoville.HOTween.EaseType.EaseOutQuart);
		seq.Insert(0, Holoville.HOTween.HOTween.From(stamp.transform, delay, parms));
		parms = new Holoville.HOTween.TweenParms().Prop("color", Color.white).Ease(Holoville.HOTween.EaseType.EaseOutQuart);
		seq.Insert(0, Holoville.HOTween.HOTween.To(stamp, delay, parms));

		seq.Play();
	}

    void SetEnableTouchTime()
    {
        // 광고를 보여줄 수 있다면, 터치 허용은 광고를 보여주고 난 뒤에 해줌
        if (!isPossibleAd)
        {
            btnMainIcon.collider.enabled = true;
            btnRestartIcon.collider.enabled = true;
            btnAdfreeIcon.collider.enabled = true;
        }

        // 유저 터치 시간 측정 시작
        isRunUserTouchTime = true;
        userTouchTime = 0f;
    }

    void ShowAd()
    {
        // When an ad was scheduled, the buttons stay untouchable until this callback runs. It
        // re-enables them whatever the result, and a success also shows btnAdfree2.
        PriveLio.Context.BADManager.ShowAd("YTIME", true, success =>
        {
            btnMainIcon.collider.enabled = true;
			btnRestartIcon.collider.enabled = true;
			btnAdfreeIcon.collider.enabled = true;
                
            if (success)
            {
                btnAdfree2.SetActive(true);
            }
        });
    }

    void SetAdfree()
    {
        // btnAdfree2 is never switched on here. Only a successful ad shows it, and this method
        // hides it when not IsRich.
        if (PriveLio.Store.UncleBill.IsRich)
        {
            btnAdfree.SetActive(true);
        }
        else
        {
            btnAdfree.SetActive(false);
			btnAdfree2.SetActive(false);
        }
    }

	void OnClick_Form_Main()
	{
        Sound.Play("01-menu");
		// The result popup closes first. IntroScene loads only when ShowRatePopup calls back,
		// either at once or after RatePopup closes.
		Scene.ClosePopup();

        ShowRatePopup((bool close) =>
        {
    		Scene.ChangeTo("IntroScene");
        });

        WriteDwattLog();
	}

    void OnClick_Form_Restart()
    {
        if (isRestartClick)
            return;

        isRestartClick = true;
        
        // The new puzzle uses SudokuManager's LiveDifficulty, not Sudoku.Difficulty.
        StartCoroutine(StartNewGame(Singleton<SudokuManager>.Instance.LiveDifficulty));
        
        WriteDwattLog();
    }

    void OnClickRemoveAds()
    {
        Sound.Play("01-menu");

        var item = PriveLio.Context.UncleBill.GetShopItemByID("adfree");
        // The popup camera stays blocked until the purchase callback unblocks it, on success or
        // failure.
        Scene.BlockWithMsg("Loading", Scene.PopupCamera);
        // Popup Scene이 끝나기전에, Wallet 변화에 관한 Callback을 받아서 Crash가 발생하는 문제 해결
        StoreService.ProcessBuyItem(item, (bool success) => 
        {
            Scene.UnBlock(Scene.PopupCamera);
        });
    }

    IEnumerator StartNewGame(QQWing.SudokuBoard.DIFFICULTY difficulty)
    {
		Scene.BlockWithMsg("loading", Scene.SceneCamera);
	    Sudoku.Generate ( difficulty );
	    // Polls once per frame; the scene camera stays blocked until generation finishes, with no
	    // time limit.
	    while (!Sudoku.Generated) 
        {
            yield return 0;
	    }

        Scene.UnBlock(Scene.SceneCamera);
        Scene.ClosePopup();

        ShowRatePopup((bool close) =>
        {
	       Scene.ChangeTo("PuzzlePlayScene", GAME_MODE.NEW);
        });
    }

    /// <summary>
    /// Calls back with true after RatePopup was shown and closed, or with false when it is skipped.
    /// It skips when a review is already recorded for the store type, when the game failed, or when
    /// the score is below the top or RunCount is under 2. It also skips when less than one whole
    /// day has passed since the stored show date.
    /// </summary>
    void ShowRatePopup(System.Action<bool> callback)
    {
        if (PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.Google)
        {
            if ( Option.IsWriteReview && Option.RateVersion == PriveLio.NativeInterface.GetBundleVersion() )
            {
                if (callback != null)
                    callback( false );
                return;
            }
        }
        else if (PriveLio.Context.UncleBill.storeType == PlatformContext.StoreType.GoogleStore)
        {
            if ( Option.IsWriteReview )
            {
                if (callback != null)
                    callback( false );
                return;
            }
        }

        if (missCount > 3)
        {
            if (callback != null)
                callback( false );
            return;
        }

        // For example, a score of 900 against a topScore of 1000 skips, as does a first clear with
        // RunCount 1.
        if (score < topScore || Sudoku.RunCount < 2)
        {
            if (callback != null)
                callback( false );
            return;
        }

        string nextShowDateString = Option.ShowRatePopupDate;

        // "none" means the popup was never shown, so it is shown at once.
        if (nextShowDateString == "none")
        {
            Scene.ShowPopup("RatePopup", null, (object close) =>
            {
                if (callback != null)
                    callback( true );
            });
        }
        else
        {
            DateTime nextShowDate = new DateTime();
            DateTime currentTime = DateTime.Now;
            TimeSpan timeSpan = new TimeSpan();

            // An unparsable date gives a span of exactly one day, so the popup is shown.
            if (DateTime.TryParse(nextShowDateString, out nextShowDate)) 
                timeSpan = currentTime - nextShowDate;
            else 
                timeSpan = currentTime - currentTime.AddDays(-1);

            // Days counts whole days only, so 23 h 59 m gives 0 and skips the popup.
            if (timeSpan.Days >= 1) 
            {
                Scene.ShowPopup("RatePopup", null, (object close) =>
                {
                    if (callback != null)
                        callback( true );
                });
            }
            else
            {
                if (callback != null)
                    callback( false );
            }
        }
    }

	#region PRIVATE
	void SetTextToTextMesh(TextMesh textMesh, string _text)
	{
		textMesh.text = _text;
	}

	void OnTweenStart(Holoville.HOTween.TweenEvent e)
	{
		var go = (e.parms as object[])[0] as GameObject;
		var delay = (float)(e.parms as object[])[1];

		tk2dSprite sprite = go.GetComponent<tk2dSprite>();

		if (sprite != null)
		{
			KHUtil.Fade(sprite, true, delay, true);
			return;
		}

		tk2dTextMesh textMesh = go.GetComponent<tk2dTextMesh>();

		if (textMesh != null)
		{
			KHUtil.Fade(textMesh, true, delay, true);
			return;
		}
	}

	void MakeZeroAlphaColor(TextMesh sprite, float defaults = 0.0f)
	{
		var color = sprite.color;
		sprite.color = color;
	}

	void MakeZeroAlphaColor(tk2dSprite sprite)
	{
		var color = sprite.color;
		sprite.color = color;
	}

	void MakeZeroAlphaColor(tk2dTextMesh textMesh)
	{
		var color = textMesh.color;
		textMesh.color = color;
	}
	#endregion

    void WriteDwattLog()
    {
        // Logs userTouchTime in seconds as a string, taken when Main or Restart is clicked.
        DWATTHelper.logEvent("CustomTime", "ButtonClickTime", userTouchTime.ToString());
    }
}
