/*
 * Shared delegates and mode enums, plus the contracts Scene relies on: scene and popup handlers,
 * and the ITransition it plays on every scene change.
 */
using System;
using System.Collections;

public delegate void Callback();
public delegate void Callback<T>(T arg);

public enum GAME_MODE { NEW, RESUME }
public enum INPUT_STATE { SELECT, NOTE }
public enum TIP_CASE { ON_START }

public interface IHandlerBase
{
    void DoDataExchange();
}

public interface IGameScene
{
    void OnEnterScene(object param);
    void OnLeaveScene();
}

public interface IPopupWnd
{
    void OnEnterPopup(object param);
    void OnLeavePopup();
}

public interface ITransition
{
    string Name { get; }
    /// <summary>
    /// Scene yields on this enumerator and counts the change as running until it ends; the two
    /// actions unload the old scene and enter the new one.
    /// </summary>
    IEnumerator ShowTransitionEffect(float duration, Action onDidLeaveScene, Action onDidEnterScene);
}
