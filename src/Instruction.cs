/*
 * Runs one step of a scene script: Run picks a handler from the m_function string and returns its
 * bool, which is the outcome for test handlers and, for action handlers, true once the action is
 * applied or false when arguments or lookups fail. Handlers read their arguments from the six
 * parameter arrays, parse numbers from strings with Int32.Parse, and change game state reached
 * through G.m_game: variables, scenario boxes, scenes, goals, scene objects, dialogs, players,
 * inventory and sound. Times in milliseconds become seconds, and some actions are queued on the
 * current scene as Delay entries instead of being applied at once.
 */
using System;
using UnityEngine;

public class Instruction
{
	/// <summary>
	/// Owning script, read by the jump, take and sound handlers through CanBeRun and by the
	/// goal-state handlers as the fallback goal when none is named.
	/// </summary>
	public Script m_script = null;

	public int    m_firstGoto		= 0;
	public int    m_secondGoto		= 0;

	public COMMAND m_command		= COMMAND.ELSE;
	public string  m_commandParam	= "";

	public string   m_function      = "";

	/// <summary>
	/// Argument lists grouped by kind. Every handler reads .Length on the arrays it uses without a
	/// null check, so each array must be assigned (empty when there are no arguments) before Run;
	/// only the null initial values here would make Run throw.
	/// </summary>
	public string[] m_paramScenes	= null;
	public string[] m_paramObjects	= null;
	public string[] m_paramDialogs	= null;
	public string[] m_paramPlayers	= null;
	public string[] m_paramShaders	= null;
	/// <summary>
	/// Generic string arguments: variable names and values, ids, cell, goal and animation names,
	/// and numbers kept as text until a handler parses them.
	/// </summary>
	public string[] m_paramItems    = null;

	/// <summary>
	/// Maps the function name to its handler with an exact, case-sensitive string match; the two
	/// pairs anim/animWithLock and take/takeWithFx share one handler and differ only in a flag.
	/// </summary>
	public bool Run()
	{
		switch(m_function)
		{
		case "audioLanguage":   return FuncAudioLanguage();
		case "textLanguage":    return FuncTextLanguage();

		case "set":             return FuncSet();
		case "var":             return FuncVar();
		case "random":		    return FuncRandom();
		case "add":				return FuncAdd();
		case "sub":				return FuncSub();
		case "mul":				return FuncMul();
		case "div":			    return FuncDiv();
		case "mod":			    return FuncMod();

		case "success":			return FuncSuccess();
		case "destiny":			return FuncDestiny();
		case "isResolved":	    return FuncIsResolved();
		case "isResolving":		return FuncIsResolving();

		case "isScene":		    return FuncIsScene();
		case "isOldScene":		return FuncIsOldScene();
		case "jump":			return FuncJump();
		case "delay":			return FuncDelay();

		case "fade":			return FuncFade();
		case "showSceneMask":	return FuncShowSceneMask();
		case "hideSceneMask":	return FuncHideSceneMask();
		case "setSceneShader_post": return FuncSetSceneShader_post();
		case "setSceneShader_back": return FuncSetSceneShader_back();
		case "setSceneShader_mask": return FuncSetSceneShader_mask();
		case "setSceneShader_far":	return FuncSetSceneShader_far();

		case "setDoorTitle":	return FuncSetDoorTitle();
		case "setLabelTitle":	return FuncSetLabelTitle();

		case "startGoal":		return FuncStartGoal();
		case "stopGoal":		return FuncStopGoal();
		case "isGoal":			return FuncIsGoal();
		case "toState":			return FuncToState();
		case "firstState":		return FuncFirstState();
		case "lastState":		return FuncLastState();
		case "nextState":		return FuncNextState();
		case "prevState":		return FuncPrevState();
		case "isState":			return FuncIsState();

		case "kill":			return FuncKill();
		case "setFlag":			return FuncSetFlag();
		case "hasFlag":			return FuncHasFlag();
		case "setDefaultAnims":	return FuncSetDefaultAnims();
		case "setDefaultStop":	return FuncSetDefaultStop();
		case "setDefaultWalk":	return FuncSetDefaultWalk();
		case "setDefaultTalk":	return FuncSetDefaultTalk();
		case "show":			return FuncShow();
		case "hide":			return FuncHide();
		case "isVisible":		return FuncIsVisible();
		case "setPath":			return FuncSetPath();
		case "startPath":		return FuncStartPath();
		case "stopPath":		return FuncStopPath();
		case "pausePath":		return FuncPausePath();
		case "setSheet":		return FuncSetSheet();
		case "isCell":			return FuncIsCell();
		
		case "stop":			return FuncStop();
		case "walk":			return FuncWalk();
		case "move":			return FuncMove();
		case "anim":			return FuncAnim(false);
		case "animWithLock":	return FuncAnim(true);
		case "lookat":			return FuncLookat();
		case "left":			return FuncLeft();
		case "right":			return FuncRight();
		case "front":			return FuncFront();
		case "back":			return FuncBack();
		case "isAnim":			return FuncIsAnim();
		case "isDir":			return FuncIsDir();
		case "isFrame":			return FuncIsFrame();
		case "post":			return FuncPost();

		case "setTitle":		return FuncSetTitle();
		case "isSubObj":		return FuncIsSubObj();

		case "said":			return FuncSaid();
		case "hasChoice":		return FuncHasChoice();
		case "showChoice":		return FuncShowChoice();
		case "hideChoice":		return FuncHideChoice();
		case "talk":			return FuncTalk();
		case "shutup":			return FuncShutup();
		case "isSubChoice":		return FuncIsSubChoice();
		case "isTalking":		return FuncIsTalking();
		
		case "setPlayerList":	return FuncSetPlayerList();
		case "isPlayer":		return FuncIsPlayer();
		case "control":			return FuncControl();
		case "switch":			return FuncSwitch();
		case "take":			return FuncTake(false);
		case "takeWithFx":		return FuncTake(true);
		case "dump":			return FuncDump();
		case "has":				return FuncHas();
		case "selectEx":		return FuncSelectEx();
		case "enableScrolling":	return FuncEnableScrolling();
		case "disableScrolling":return FuncDisableScrolling();

		case "lock":			return FuncLock();
		case "unlock":			return FuncUnlock();
		case "lockInventory":	return FuncLockInventory();
		case "unlockInventory":	return FuncUnlockInventory();
		case "showInventoryIcon":return FuncShowInventoryIcon();
		case "hideInventoryIcon":return FuncHideInventoryIcon();
		
		case "playSound":		return FuncPlaySound();
		case "stopSound":		return FuncStopSound();
		case "playSong":		return FuncPlaySong();
		case "stopSong":		return FuncStopSong();
		case "setSongVolume":	return FuncSetSongVolume();

		case "alert":			return FuncAlert();
		}
        // A function name with no case falls through to here and counts as success.
        return true;
    }

	/// <summary>
	/// True when any item matches the current audio language, compared after ToUpper on both sides,
	/// so "en" matches "EN".
	/// </summary>
	public bool FuncAudioLanguage()
	{
        // With no items nothing can match, so the result is false.
        if (m_paramItems.Length == 0)
            return false;

		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
			if (m_paramItems[i1].ToUpper() == G.m_game.GetAudioLanguage().ToUpper())
                return true;
        }
        return false;
	}

	/// <summary>
	/// Same test as FuncAudioLanguage, against the text language instead.
	/// </summary>
	public bool FuncTextLanguage()
	{
        if (m_paramItems.Length == 0)
            return false;

		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
			if (m_paramItems[i1].ToUpper() == G.m_game.GetTextLanguage().ToUpper())
                return true;
        }
        return false;
	}

    /// <summary>
    /// Assigns item 1 to the variable named by item 0, creating it and appending it to the game's
    /// list when FindVariable finds nothing; the value is stored as given, with no parsing.
    /// </summary>
    public bool FuncSet()
    {
        if (m_paramItems.Length != 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = m_paramItems[1];
            G.m_game.m_variables.Add(var);
        }
        else
        {
            var.m_value = m_paramItems[1];
        }
        return true;
    }

    /// <summary>
    /// True when the variable named by item 0 holds any of items 1 onward, compared as exact
    /// strings.
    /// </summary>
    public bool FuncVar()
    {
        if (m_paramItems.Length < 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
		// A variable that does not exist matches only an empty item; for example items ["key", "",
		// "1"] give true while "key" is undefined, and ["key", "1"] give false.
		if (var == null)
		{
			for (int i1 = 1; i1 < m_paramItems.Length; i1++)
			{
				if (m_paramItems[i1] == string.Empty)
					return true;                
			}
			return false;
		}

        for (int i1 = 1; i1 < m_paramItems.Length; i1++)
        {
            if (m_paramItems[i1] == var.m_value)
                return true;                
        }
        return false;
    }

    /// <summary>
    /// Items are the variable name, then the two bounds passed to G.Rand; the result is stored as
    /// its decimal string.
    /// </summary>
    public bool FuncRandom()
    {
        if(m_paramItems.Length != 3)
            return false;

        // Both bounds are parsed before anything else, so a non-numeric bound throws
        // FormatException and leaves the variable untouched.
        string value = G.Rand(Int32.Parse(m_paramItems[1]),Int32.Parse(m_paramItems[2])).ToString();

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = value;
            G.m_game.m_variables.Add(var);
        }
        else
        {
            var.m_value = value;
        }
        return true;
    }

    /// <summary>
    /// The variable holds its number as a string and is parsed, changed and written back on each
    /// call; for example "5" with item "3" becomes "8".
    /// </summary>
    public bool FuncAdd()
    {
        if (m_paramItems.Length != 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            // A missing variable is created holding the operand string as given, with no
            // arithmetic and no parsing.
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = m_paramItems[1];
            G.m_game.m_variables.Add(var);
        }
        else
        {
            // Int32.Parse throws on a value or operand that is not an integer; a sum beyond Int32
            // range wraps around in C#'s default unchecked context.
            var.m_value = (Int32.Parse(var.m_value) + Int32.Parse(m_paramItems[1])).ToString();
        }
        return true;
    }

    public bool FuncSub()
    {
        if (m_paramItems.Length != 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = m_paramItems[1];
            G.m_game.m_variables.Add(var);
        }
        else
        {
            // Same pattern as FuncAdd with subtraction; for example "5" minus "8" stores "-3".
            var.m_value = (Int32.Parse(var.m_value) - Int32.Parse(m_paramItems[1])).ToString();
        }
        return true;
    }

    public bool FuncMul()
    {
        if (m_paramItems.Length != 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = m_paramItems[1];
            G.m_game.m_variables.Add(var);
        }
        else
        {
            // Same pattern as FuncAdd with multiplication; for example "6" times "7" stores "42".
            var.m_value = (Int32.Parse(var.m_value) * Int32.Parse(m_paramItems[1])).ToString();
        }
        return true;
    }

    public bool FuncDiv()
    {
        if (m_paramItems.Length != 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = m_paramItems[1];
            G.m_game.m_variables.Add(var);
        }
        else
        {
            // Integer division truncates toward zero: "7" divided by "2" stores "3", "-7" by "2"
            // stores "-3"; an operand of "0" throws DivideByZeroException.
            var.m_value = (Int32.Parse(var.m_value) / Int32.Parse(m_paramItems[1])).ToString();
        }
        return true;
    }

    public bool FuncMod()
    {
        if (m_paramItems.Length != 2)
            return false;

        Variable var = G.m_game.FindVariable(m_paramItems[0]);
        if (var == null)
        {
            var = new Variable();
            var.m_name = m_paramItems[0];
            var.m_value = m_paramItems[1];
            G.m_game.m_variables.Add(var);
        }
        else
        {
            // C# remainder takes the sign of the dividend: "7" mod "3" stores "1", "-7" mod "3"
            // stores "-1"; an operand of "0" throws DivideByZeroException.
            var.m_value = (Int32.Parse(var.m_value) % Int32.Parse(m_paramItems[1])).ToString();
        }
        return true;
    }

    /// <summary>
    /// Passes each item, parsed as a box id, to Scenario.Success in list order; any item that fails
    /// to parse throws, and the ids before it have already been passed.
    /// </summary>
    public bool FuncSuccess()
    {
        if (m_paramItems.Length < 1)
            return false;

        Scenario scenario = G.m_game.m_scenario;
        for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
            scenario.Success(Int32.Parse(m_paramItems[i1]));
        }
        return true;
    }

    /// <summary>
    /// Item 0 is the id of a destiny box and item 1, if present, the id of the box to pick as its
    /// single outcome.
    /// </summary>
    public bool FuncDestiny()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        Scenario scenario = G.m_game.m_scenario;
        Box destiny = scenario.FindBox(Int32.Parse(m_paramItems[0]));
        // An unknown id or a box of another type makes the call fail without logging.
        if (destiny == null || destiny.m_type != Box.TYPE.DESTINY)
            return false;

        // A box that was not entered reports which of its source boxes are not yet successful, as
        // a comma-terminated id list; for example box 12 with open sources 3 and 5 gives "destiny
        // failed (box not started) #12/3,5,".
        if (!destiny.m_enter)
        {
			string errors = string.Empty;
			for (int i1 = 0; i1 < destiny.m_sources.Length; i1++) 
			{
				if (!destiny.m_sources[i1].m_success)
					errors += destiny.m_sources[i1].m_id.ToString() + ",";
			}

			string msg = "destiny failed (box not started) #" + 
						 destiny.m_id.ToString() + "/" + errors;
			G.Alert(msg);
			G.m_game.Log(msg);
            return false;
        }

        G.m_game.Log("destiny ok #" + destiny.m_id.ToString());

        Box target = null;
        // An item 1 id that is not found leaves target null, so the code falls through to the
        // random choice below.
        if (m_paramItems.Length > 1)
            target = scenario.FindBox(Int32.Parse(m_paramItems[1]));

        if (target == null)
            target = destiny.m_targets[G.Rand(destiny.m_targets.Length)];

        destiny.m_success = true;
        // The target list is replaced by a one-element array holding the chosen box, so a later
        // call that falls back to the random choice can only pick that same box.
        destiny.m_targets = new Box[1];
        destiny.m_targets[0] = target;

        return true;

	}

    /// <summary>
    /// True when any listed box has succeeded; ids with no box are skipped, not counted as
    /// failures.
    /// </summary>
    public bool FuncIsResolved()
    {
        if (m_paramItems.Length < 1)
            return false;

        Scenario scenario = G.m_game.m_scenario;

        for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
            Box box = scenario.FindBox(Int32.Parse(m_paramItems[i1]));
            if (box == null)
                continue;
            if (box.m_success)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when any listed box has been entered but has not yet succeeded; unknown ids are
    /// skipped.
    /// </summary>
    public bool FuncIsResolving()
    {
        if (m_paramItems.Length < 1)
            return false;

        Scenario scenario = G.m_game.m_scenario;

        for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
            Box box = scenario.FindBox(Int32.Parse(m_paramItems[i1]));
            if (box == null)
                continue;
            if (box.m_enter && !box.m_success)
                return true;
        }
        return false;
    }

    /// <summary>
    /// True when any scene uid matches the current scene; an m_iScene of -1 (no current scene)
    /// gives false before the index is used.
    /// </summary>
    public bool FuncIsScene()
    {
        if (m_paramScenes.Length < 1 || G.m_game.m_iScene == -1)
            return false;

        for (int i1 = 0; i1 < m_paramScenes.Length; i1++)
        {
            if (m_paramScenes[i1] == G.m_game.m_scenes[G.m_game.m_iScene].m_uid)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Same test as FuncIsScene against m_iOldScene.
    /// </summary>
    public bool FuncIsOldScene()
    {
        if (m_paramScenes.Length < 1 || G.m_game.m_iOldScene == -1)
            return false;

        for (int i1 = 0; i1 < m_paramScenes.Length; i1++)
        {
            if (m_paramScenes[i1] == G.m_game.m_scenes[G.m_game.m_iOldScene].m_uid)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Takes exactly one scene uid and an optional fade time in milliseconds in item 0.
    /// </summary>
    public bool FuncJump()
    {
        if (m_paramScenes.Length != 1)
            return false;

        // The script's CanBeRun result decides both whether a fade is allowed and what ChangeScene
        // is told.
        bool runScriptsAfterJump = m_script.CanBeRun();

        // With no time item, or when the script cannot be run, the scene changes at once and the
        // fade fields are not touched.
        if (m_paramItems.Length == 0 || !runScriptsAfterJump)
        {
            G.m_game.ChangeScene(m_paramScenes[0],runScriptsAfterJump);
        }
        else
        {
            // Milliseconds to seconds: item "1000" gives a 1.0 s fade-in, no wait, and a 0.5 s
            // fade-out.
            float duration = Int32.Parse(m_paramItems[0]) / 1000.0f;

            // m_fadeJump = true marks the fade as carrying a scene change, with m_fadeName holding
            // the scene uid; m_fadeTime is reset so the fade starts from its beginning.
            G.m_game.m_fadeJump = true;
            G.m_game.m_fadeName = m_paramScenes[0];
            G.m_game.m_fadeInDuration = duration;
            G.m_game.m_fadeWaitDuration = 0.0f;
            G.m_game.m_fadeOutDuration = duration / 2.0f;
            G.m_game.m_fadeTime = 0.0f;
            G.m_game.m_fade = 1;
        }
        return true;
    }

    /// <summary>
    /// Item 0 is the event name and optional item 1 the wait in milliseconds; the Delay is queued
    /// on the current scene, so it fails when there is none.
    /// </summary>
    public bool FuncDelay()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

		// A missing wait means 0, and "1500" becomes 1.5 s in the Delay.
		int delay = (m_paramItems.Length == 1) ? 0 : Int32.Parse(m_paramItems[1]);

		Delay newDelay = new Delay(Delay.EVENT,
									delay / 1000.0f,
                                    m_paramItems[0]);
        scene.m_delays.Add(newDelay);

        return true;
    }

    /// <summary>
    /// Item 0 is stored as the fade name with m_fadeJump false; optional item 1 is the total
    /// fade-in time in milliseconds, default 2000.
    /// </summary>
    public bool FuncFade()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        // The wait and fade-out are each half the fade-in: the default gives 2.0 s, 1.0 s and 1.0
        // s, and "3000" gives 3.0 s, 1.5 s and 1.5 s.
        float duration = (m_paramItems.Length == 1) ? 2000 : Int32.Parse(m_paramItems[1]);
        duration /= 1000.0f;

        G.m_game.m_fadeJump = false;
        G.m_game.m_fadeName = m_paramItems[0];
        G.m_game.m_fadeInDuration = duration;
        G.m_game.m_fadeWaitDuration = duration / 2.0f;
        G.m_game.m_fadeOutDuration = duration / 2.0f;
        G.m_game.m_fadeTime = 0.0f;
        G.m_game.m_fade = 1;
        return true;
    }

    /// <summary>
    /// Item 0 names one of the scene's four mask slots by letter and optional item 1 is a fade time
    /// in milliseconds; the scene is found by uid, so it need not be the current one.
    /// </summary>
    public bool FuncShowSceneMask()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2 || m_paramScenes.Length != 1)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

        int i = -1;
        // Letters map A to 0 through D to 3; anything else, including lower case, fails.
        switch (m_paramItems[0])
        {
        case "A":  i = 0; break;
        case "B":  i = 1; break;
        case "C":  i = 2; break;
        case "D":  i = 3; break;
        default:   return false;
        }

        // A slot without a mask fails instead of creating one.
        if (scene.m_masks[i] == null)
            return false;

        float time = (m_paramItems.Length == 1) ? 0.0f : Int32.Parse(m_paramItems[1]) / 1000.0f;

        // Without a time, or when the scene is not the current one, the mask is shown at once and
        // any fade on that slot is cancelled by the zero direction.
        if (time == 0.0f || scene != G.m_game.GetScene())
        {
            scene.m_masks[i].SetVisible(true);
            scene.m_fadeMaskDirs[i] = 0.0f; // no fading
        }
        else
        {
            // A fade-in shows the mask immediately and sets direction 1 with time reset and the
            // duration in seconds, for example "500" gives 0.5 s.
            scene.m_masks[i].SetVisible(true);
            scene.m_fadeMaskDirs[i] = 1.0f; // fadein
            scene.m_fadeMaskTimes[i] = 0.0f;
            scene.m_fadeMaskDurations[i] = time;
        }
        return true;
    }

    /// <summary>
    /// Same arguments and slot mapping as FuncShowSceneMask, hiding instead.
    /// </summary>
    public bool FuncHideSceneMask()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2 || m_paramScenes.Length != 1)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

        int i = -1;
        switch (m_paramItems[0])
        {
        case "A":  i = 0; break;
        case "B":  i = 1; break;
        case "C":  i = 2; break;
        case "D":  i = 3; break;
        default:   return false;
        }

        if (scene.m_masks[i] == null)
            return false;

        float time = (m_paramItems.Length == 1) ? 0.0f : Int32.Parse(m_paramItems[1]) / 1000.0f;

        // Hidden at once without a time or when the scene is not current; the fade direction 0
        // cancels any fade in progress on that slot.
        if (time == 0.0f || scene != G.m_game.GetScene())
        {
            scene.m_masks[i].SetVisible(false);
            scene.m_fadeMaskDirs[i] = 0.0f; // no fading
        }
        else
        {
            // Only the fade fields are set here: the mask is left visible and the
            // SetVisible(false) of the immediate branch is not called.
            scene.m_fadeMaskDirs[i] = -1.0f; // fadeout
            scene.m_fadeMaskTimes[i] = 0.0f;
            scene.m_fadeMaskDurations[i] = time;
        }
        return true;
    }

    /// <summary>
    /// Replaces the scene's current post effect: with no shader argument it returns to the scene's
    /// own m_postEffect, otherwise it uses FindEffect's result, and a name FindEffect does not find
    /// leaves no current effect.
    /// </summary>
    public bool FuncSetSceneShader_post()
    {
        if (m_paramShaders.Length > 1 || m_paramScenes.Length != 1)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

		// The old effect is ended before the swap, so choosing the effect already in place ends it
		// and then begins it again.
		if (scene.m_curPostEffect != null)
			scene.m_curPostEffect.End();

        scene.m_curPostEffect = (m_paramShaders.Length == 0) ?
                                    scene.m_postEffect : G.m_game.FindEffect(m_paramShaders[0]);

		if (scene.m_curPostEffect != null)
        	scene.m_curPostEffect.Begin();

        return true;
    }

    /// <summary>
    /// Same swap as FuncSetSceneShader_post for the back effect slot, with m_backEffect as the
    /// default.
    /// </summary>
    public bool FuncSetSceneShader_back()
    {
        if (m_paramShaders.Length > 1 || m_paramScenes.Length != 1)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

		if (scene.m_curBackEffect != null)
			scene.m_curBackEffect.End();

        scene.m_curBackEffect = (m_paramShaders.Length == 0) ?
                                    scene.m_backEffect : G.m_game.FindEffect(m_paramShaders[0]);

		if (scene.m_curBackEffect != null)
        	scene.m_curBackEffect.Begin();

        return true;
    }

    /// <summary>
    /// Same swap for one of four mask effect slots chosen by letter A to D in item 0, with
    /// m_maskEffects[i] as the default.
    /// </summary>
    public bool FuncSetSceneShader_mask()
    {
        if (m_paramShaders.Length > 1 || m_paramItems.Length != 1 || m_paramScenes.Length != 1)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

        int i = -1;
        switch (m_paramItems[0])
        {
        case "A":  i = 0; break;
        case "B":  i = 1; break;
        case "C":  i = 2; break;
        case "D":  i = 3; break;
        default:   return false;
        }

		if (scene.m_curMaskEffects[i] != null)
			scene.m_curMaskEffects[i].End();

        scene.m_curMaskEffects[i] = (m_paramShaders.Length == 0) ?
                                        scene.m_maskEffects[i] : G.m_game.FindEffect(m_paramShaders[0]);

		if (scene.m_curMaskEffects[i] != null)
        	scene.m_curMaskEffects[i].Begin();

        return true;
    }

	/// <summary>
	/// Same swap for the far effect slots, of which only two, A and B, are accepted.
	/// </summary>
	public bool FuncSetSceneShader_far()
    {
        if (m_paramShaders.Length > 1 || m_paramItems.Length != 1 || m_paramScenes.Length != 1)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

        int i = -1;
        switch (m_paramItems[0])
        {
        case "A":  i = 0; break;
        case "B":  i = 1; break;
        default:   return false;
        }

		if (scene.m_curFarEffects[i] != null)
			scene.m_curFarEffects[i].End();

        scene.m_curFarEffects[i] = (m_paramShaders.Length == 0) ?
									scene.m_farEffects[i] : G.m_game.FindEffect(m_paramShaders[0]);

		if (scene.m_curFarEffects[i] != null)
        	scene.m_curFarEffects[i].Begin();

        return true;
    }

    /// <summary>
    /// Item 0 names a door in the given scene; item 1 sets its title's m_sub and a missing item 1
    /// resets it to 0.
    /// </summary>
    public bool FuncSetDoorTitle()
    {
        if (m_paramScenes.Length != 1 || m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

        SceneDoor door = scene.FindDoor(m_paramItems[0]);
        if (door == null)
            return false;

        door.m_title.m_sub = (m_paramItems.Length == 1) ? 0 : Int32.Parse(m_paramItems[1]);

        return true;
    }

    /// <summary>
    /// Same as FuncSetDoorTitle for a scene label found by name.
    /// </summary>
    public bool FuncSetLabelTitle()
    {
        if (m_paramScenes.Length != 1 || m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        Scene scene = G.m_game.FindScene(m_paramScenes[0]);
        if (scene == null)
            return false;

        SceneLabel label = scene.FindLabel(m_paramItems[0]);
        if (label == null)
            return false;

        label.m_title.m_sub = (m_paramItems.Length == 1) ? 0 : Int32.Parse(m_paramItems[1]);

        return true;
    }

    /// <summary>
    /// Looks the goal up only in the current scene, so a goal of another scene cannot be started
    /// from here.
    /// </summary>
    public bool FuncStartGoal()
    {
        if (m_paramItems.Length != 1)
            return false;

        Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        Goal goal = scene.FindGoal(m_paramItems[0]);
        if (goal == null)
            return false;

        goal.StartGoal();

        return true;
    }

    /// <summary>
    /// Mirror of FuncStartGoal calling StopGoal.
    /// </summary>
    public bool FuncStopGoal()
    {
        if (m_paramItems.Length != 1)
            return false;

        Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        Goal goal = scene.FindGoal(m_paramItems[0]);
        if (goal == null)
			return false;

        goal.StopGoal();

        return true;
    }

    /// <summary>
    /// True when any named goal of the current scene has a state other than -1; unknown names are
    /// skipped.
    /// </summary>
    public bool FuncIsGoal()
    {
        if (m_paramItems.Length == 0)
            return false;

        Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
            Goal goal = scene.FindGoal(m_paramItems[i1]);
            if (goal != null && goal.m_state != -1)
                return true;
        }
        return false;
    }

	/// <summary>
	/// Item 0 names a goal, item 1 a state and item 2 a delay in milliseconds; each is optional.
	/// </summary>
	public bool FuncToState()
	{
		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        // A missing or unknown goal name falls back to the goal of the owning script, and a goal
        // whose state is -1 is rejected.
        Goal goal = (m_paramItems.Length == 0) ? null : scene.FindGoal(m_paramItems[0]);
		if (goal == null)
			goal = m_script.m_goal;
        if (goal == null || goal.m_state == -1)
            return false;

        string name = (m_paramItems.Length < 2) ? string.Empty : m_paramItems[1];
        // No state name means the first declared state; a goal with no states keeps the empty
        // name, which FindState must then resolve.
        if (name == string.Empty && goal.m_states.Length > 0)
            name = goal.m_states[0].m_name;

        int index = goal.FindState(name);
        if (index == -1)
            return false;

        // A delay of 0 switches at once; otherwise a GOAL Delay is queued carrying the state at
        // queue time and the target index, so "250" waits 0.25 s.
        int delay = (m_paramItems.Length < 3) ? 0 : Int32.Parse(m_paramItems[2]);
        if (delay == 0)
        {
            goal.ToState(index);
        }
        else
        {
            Delay newDelay = new Delay(Delay.GOAL,
										delay / 1000.0f,
										goal.m_name);
			newDelay.m_iCurGoalState = goal.m_state;
			newDelay.m_iNewGoalState = index;
            scene.m_delays.Add(newDelay);
        }

        return true;
	}

	/// <summary>
	/// Same goal selection as FuncToState; the delay here is item 1 because there is no state name
	/// argument.
	/// </summary>
	public bool FuncFirstState()
	{
		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        Goal goal = (m_paramItems.Length == 0) ? null : scene.FindGoal(m_paramItems[0]);
        if (goal == null)
			goal = m_script.m_goal;
        if (goal == null || goal.m_state == -1)
            return false;

		// An immediate call moves to state index 0; a delay records index 0 as the target with the
		// current state.
		int delay = (m_paramItems.Length < 2) ? 0 : Int32.Parse(m_paramItems[1]);
        if (delay == 0)
        {
            goal.ToState(0);
        }
        else
        {
            Delay newDelay = new Delay(Delay.GOAL,
										delay / 1000.0f,
										goal.m_name);
			newDelay.m_iCurGoalState = goal.m_state;
			newDelay.m_iNewGoalState = 0;
            scene.m_delays.Add(newDelay);
        }

        return true;
	}

	/// <summary>
	/// Moves to the last state, index GetCount() - 1; a goal with three states goes to index 2.
	/// </summary>
	public bool FuncLastState()
	{
		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        Goal goal = (m_paramItems.Length == 0) ? null : scene.FindGoal(m_paramItems[0]);
		if (goal == null)
			goal = m_script.m_goal;
        if (goal == null || goal.m_state == -1)
            return false;

		int delay = (m_paramItems.Length < 2) ? 0 : Int32.Parse(m_paramItems[1]);
        if (delay == 0)
        {
            goal.ToState(goal.GetCount() - 1);
        }
        else
        {
            Delay newDelay = new Delay(Delay.GOAL,
										delay / 1000.0f,
										goal.m_name);
			newDelay.m_iCurGoalState = goal.m_state;
			newDelay.m_iNewGoalState = goal.GetCount() - 1;
            scene.m_delays.Add(newDelay);
        }

        return true;
	}

	/// <summary>
	/// Same goal selection and delay argument as FuncFirstState; the immediate branch defers to
	/// Goal.NextState.
	/// </summary>
	public bool FuncNextState()
	{
		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        Goal goal = (m_paramItems.Length == 0) ? null : scene.FindGoal(m_paramItems[0]);
        if (goal == null)
			goal = m_script.m_goal;
        if (goal == null || goal.m_state == -1)
            return false;

        int delay = (m_paramItems.Length < 2) ? 0 : Int32.Parse(m_paramItems[1]);
        if (delay == 0)
        {
        	goal.NextState();
        }
        else
        {
            Delay newDelay = new Delay(Delay.GOAL,
										delay / 1000.0f,
										goal.m_name);
			newDelay.m_iCurGoalState = goal.m_state;
			// The queued target is the next index, or -1 past the end: with three states, state 2
			// queues -1 and state 1 queues 2.
			newDelay.m_iNewGoalState = (goal.m_state + 1 >= goal.GetCount()) ? -1 : goal.m_state + 1;
            scene.m_delays.Add(newDelay);
        }

        return true;
	}

	/// <summary>
	/// Mirror of FuncNextState using Goal.PreviousState.
	/// </summary>
	public bool FuncPrevState()
	{
		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        Goal goal = (m_paramItems.Length == 0) ? null : scene.FindGoal(m_paramItems[0]);
        if (goal == null)
			goal = m_script.m_goal;
        if (goal == null || goal.m_state == -1)
            return false;

        int delay = (m_paramItems.Length < 2) ? 0 : Int32.Parse(m_paramItems[1]);
        if (delay == 0)
        {
        	goal.PreviousState();
        }
        else
        {
            Delay newDelay = new Delay(Delay.GOAL,
										delay / 1000.0f,
										goal.m_name);
			newDelay.m_iCurGoalState = goal.m_state;
			// The queued target is the previous index, or -1 when at index 0.
			newDelay.m_iNewGoalState = (goal.m_state - 1 < 0) ? -1 : goal.m_state - 1;
            scene.m_delays.Add(newDelay);
        }

        return true;
	}

	/// <summary>
	/// Item 0 names the goal, with an empty string meaning the owning script's goal; items 1 onward
	/// are state names, and the result is true when the goal's current index equals the index
	/// FindState gives for any of them.
	/// </summary>
	public bool FuncIsState()
	{
		Scene scene = G.m_game.GetScene();
        if (scene == null || m_paramItems.Length < 1)
            return false;

		// Unlike the other goal handlers, an unknown non-empty name also falls back to the
		// script's goal, and a state of -1 is not rejected here.
		Goal goal = (m_paramItems[0].Length == 0) ? null : scene.FindGoal(m_paramItems[0]);
		if (goal == null)
			goal = m_script.m_goal;
		if (goal == null)
			return false;

		for (int i1 = 1; i1 < m_paramItems.Length; i1++)
		{
			int index = goal.FindState(m_paramItems[i1]);
			if (goal.m_state == index)
				return true;
		}
		return false;
	}

    /// <summary>
    /// Each uid is hidden with an empty scene uid passed to ShowObject, then its Obj is marked
    /// killed; the hide is requested even when FindObject finds no object.
    /// </summary>
    public bool FuncKill()
    {
        if (m_paramObjects.Length == 0)
            return false;

        for(int i1 = 0; i1 < m_paramObjects.Length; i1++)
        {
            string uid = m_paramObjects[i1];

            G.m_game.ShowObject(string.Empty, uid, false);

            Obj obj = G.m_game.FindObject(uid);
            if (obj != null)
                obj.m_killed = true;
        }
        return true;
    }

    /// <summary>
    /// Sets the same flag on every listed scene object; with no item the flag becomes the empty
    /// string, and more than one item fails.
    /// </summary>
    public bool FuncSetFlag()
    {
        if (m_paramObjects.Length < 1 || m_paramItems.Length > 1)
            return false;

        string flag = (m_paramItems.Length == 0) ? string.Empty : m_paramItems[0];

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		// uidScene and uidObj are reused across iterations and passed by ref to G.ParserUID for
		// each entry before the lookup; objects not found are skipped.
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
			G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
			SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
			if (sceneObj != null)
				sceneObj.m_flag = flag;
		}
        return true;
    }

    /// <summary>
    /// True when any found object's flag equals any item, checked object by object in list order.
    /// </summary>
    public bool FuncHasFlag()
    {
        if (m_paramObjects.Length < 1 || m_paramItems.Length == 0)
            return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
			G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
			SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
			if (sceneObj != null)
			{ 
				for (int i2 = 0; i2 < m_paramItems.Length; i2++)
				{
					if (sceneObj.m_flag == m_paramItems[i2])
        				return true;
				}
			}
		}
        return false;
    }

	/// <summary>
	/// Items 0 to 2 are the default stop, talk and walk animation names; a missing or empty item
	/// falls back to "STOP", "TALK" or "WALK".
	/// </summary>
	public bool FuncSetDefaultAnims()
	{
		if (m_paramObjects.Length < 1)
			return false;

		string defaultStopAnim = (m_paramItems.Length < 1 || m_paramItems[0] == string.Empty) ? "STOP" : m_paramItems[0];
		string defaultTalkAnim = (m_paramItems.Length < 2 || m_paramItems[1] == string.Empty) ? "TALK" : m_paramItems[1];
		string defaultWalkAnim = (m_paramItems.Length < 3 || m_paramItems[2] == string.Empty) ? "WALK" : m_paramItems[2];

		string uidScene = string.Empty;
        string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
            G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            // An object entry with an empty scene part is looked up in the current scene; a scene
            // or object that is not found is skipped.
            Scene scene =  (uidScene == string.Empty) ? G.m_game.GetScene() : G.m_game.FindScene(uidScene);
			if (scene != null)
			{
				SceneObj sceneObj = scene.FindObject(uidObj);
				if (sceneObj != null)
				{
					string oldDefaultStopAnim = sceneObj.m_defaultStopAnim;
					string oldDefaultTalkAnim = sceneObj.m_defaultTalkAnim;
					string oldDefaultWalkAnim = sceneObj.m_defaultWalkAnim;

					sceneObj.m_defaultStopAnim = defaultStopAnim;
					sceneObj.m_defaultTalkAnim = defaultTalkAnim;
					sceneObj.m_defaultWalkAnim = defaultWalkAnim;

					// An object with a pending message keeps its animation; otherwise, if it is
					// playing the old default of a kind that changed, it switches to the new one,
					// so an object playing "STOP" when the stop default changes to "SIT" gets
					// SetCurAnim("SIT").
					if (sceneObj.m_message == null && sceneObj.m_anim != null)
					{
						if (sceneObj.m_anim.m_name == oldDefaultStopAnim && sceneObj.m_defaultStopAnim != oldDefaultStopAnim)
							sceneObj.SetCurAnim(sceneObj.m_defaultStopAnim);

						if (sceneObj.m_anim.m_name == oldDefaultTalkAnim && sceneObj.m_defaultTalkAnim != oldDefaultTalkAnim)
							sceneObj.SetCurAnim(sceneObj.m_defaultTalkAnim);

						if (sceneObj.m_anim.m_name == oldDefaultWalkAnim && sceneObj.m_defaultWalkAnim != oldDefaultWalkAnim)
							sceneObj.SetCurAnim(sceneObj.m_defaultWalkAnim);
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Single-default version of FuncSetDefaultAnims for the stop animation, with "STOP" as the
	/// fallback name.
	/// </summary>
	public bool FuncSetDefaultStop()
	{
		if (m_paramObjects.Length < 1)
			return false;

		string defaultStopAnim = (m_paramItems.Length < 1 || m_paramItems[0] == string.Empty) ? "STOP" : m_paramItems[0];

		string uidScene = string.Empty;
        string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
            G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            Scene scene =  (uidScene == string.Empty) ? G.m_game.GetScene() : G.m_game.FindScene(uidScene);
			if (scene != null)
			{
				SceneObj sceneObj = scene.FindObject(uidObj);
				if (sceneObj != null)
				{
					string oldDefaultStopAnim = sceneObj.m_defaultStopAnim;
					sceneObj.m_defaultStopAnim = defaultStopAnim;
                    // The running animation is switched only when the object has no message, is
                    // playing the old default, and the default actually changed.
                    if (sceneObj.m_message == null && sceneObj.m_anim != null && sceneObj.m_anim.m_name == oldDefaultStopAnim && sceneObj.m_defaultStopAnim != oldDefaultStopAnim)
                        sceneObj.SetCurAnim(sceneObj.m_defaultStopAnim);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Single-default version for the walk animation, falling back to "WALK".
	/// </summary>
	public bool FuncSetDefaultWalk()
	{
		if (m_paramObjects.Length < 1)
			return false;

		string defaultWalkAnim = (m_paramItems.Length < 1 || m_paramItems[0] == string.Empty) ? "WALK" : m_paramItems[0];

		string uidScene = string.Empty;
        string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
            G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            Scene scene =  (uidScene == string.Empty) ? G.m_game.GetScene() : G.m_game.FindScene(uidScene);
			if (scene != null)
			{
				SceneObj sceneObj = scene.FindObject(uidObj);
				if (sceneObj != null)
				{
					string oldDefaultWalkAnim = sceneObj.m_defaultWalkAnim;
					sceneObj.m_defaultWalkAnim = defaultWalkAnim;
                    if (sceneObj.m_message == null && sceneObj.m_anim != null && sceneObj.m_anim.m_name == oldDefaultWalkAnim && sceneObj.m_defaultWalkAnim != oldDefaultWalkAnim)
                        sceneObj.SetCurAnim(sceneObj.m_defaultWalkAnim);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Single-default version for the talk animation, falling back to "TALK".
	/// </summary>
	public bool FuncSetDefaultTalk()
	{
		if (m_paramObjects.Length < 1)
			return false;

		string defaultTalkAnim = (m_paramItems.Length < 1 || m_paramItems[0] == string.Empty) ? "TALK" : m_paramItems[0];

		string uidScene = string.Empty;
        string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
            G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            Scene scene =  (uidScene == string.Empty) ? G.m_game.GetScene() : G.m_game.FindScene(uidScene);
			if (scene != null)
			{
				SceneObj sceneObj = scene.FindObject(uidObj);
				if (sceneObj != null)
				{
					string oldDefaultTalkAnim = sceneObj.m_defaultTalkAnim;
					sceneObj.m_defaultTalkAnim = defaultTalkAnim;
                    if (sceneObj.m_message == null && sceneObj.m_anim != null && sceneObj.m_anim.m_name == oldDefaultTalkAnim && sceneObj.m_defaultTalkAnim != oldDefaultTalkAnim)
                        sceneObj.SetCurAnim(sceneObj.m_defaultTalkAnim);
				}
			}
		}
		return true;
	}

    /// <summary>
    /// Passes each entry's scene and object parts to ShowObject with true; there is no per-object
    /// result, so the call succeeds whenever the list is non-empty.
    /// </summary>
    public bool FuncShow()
    {
        if (m_paramObjects.Length < 1)
            return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
			G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            G.m_game.ShowObject(uidScene, uidObj, true);
		}
        return true;
    }

    /// <summary>
    /// Same as FuncShow with false.
    /// </summary>
    public bool FuncHide()
    {
        if (m_paramObjects.Length < 1)
            return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
			G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            G.m_game.ShowObject(uidScene, uidObj, false);
		}
        return true;
    }

    /// <summary>
    /// True when any found scene object has m_visible equal to 1; no length check is made, so an
    /// empty list gives false.
    /// </summary>
    public bool FuncIsVisible()
    {
		string uidScene = string.Empty;
		string uidObj = string.Empty;
		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
		{
			G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
            if (sceneObj == null)
                continue;
            if (sceneObj.m_visible == 1)
                return true;
		}
        return false;
    }

	/// <summary>
	/// Item 0 picks one of the object's path slots, 0 when omitted; indices outside 0 to 7 or empty
	/// slots fail.
	/// </summary>
	public bool FuncSetPath()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length > 1)
			return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		G.ParserUID(m_paramObjects[0], ref uidScene, ref uidObj);
		SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
		if (sceneObj == null || sceneObj.m_paths == null)
			return false;

		int index = (m_paramItems.Length == 0) ? 0 : Int32.Parse(m_paramItems[0]);
		if (index < 0 || index >= 8 || sceneObj.m_paths[index] == null)
			return false;

		sceneObj.m_iPath = index;
		// Choosing a path clears m_pathStarted, so a following startPath starts it from its own
		// start.
		sceneObj.m_pathStarted = false;

		return true;
	}

	/// <summary>
	/// Starts the selected path and moves the object onto the spot at the path's m_index after
	/// Start; positions are kept in thousandths, so a spot at (12, 30) gives m_x1K 12000 and m_y1K
	/// 30000.
	/// </summary>
	public bool FuncStartPath()
	{
		if (m_paramObjects.Length != 1)
			return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		G.ParserUID(m_paramObjects[0], ref uidScene, ref uidObj);
		SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
		if (sceneObj == null || sceneObj.m_paths == null || sceneObj.m_paths[sceneObj.m_iPath] == null)
			return false;

		SpotPath curPath = sceneObj.m_paths[sceneObj.m_iPath];
		curPath.Start();
		sceneObj.m_x1K = curPath.m_spots[curPath.m_index].m_x * 1000;
		sceneObj.m_y1K = curPath.m_spots[curPath.m_index].m_y * 1000;
		sceneObj.m_pathStarted = true;
		
		return true;
	}

	/// <summary>
	/// Stops the selected path and moves the object onto the spot at m_index after Stop, using the
	/// same thousandths scale as FuncStartPath.
	/// </summary>
	public bool FuncStopPath()
	{
		if (m_paramObjects.Length != 1)
			return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		G.ParserUID(m_paramObjects[0], ref uidScene, ref uidObj);
		SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
		if (sceneObj == null || sceneObj.m_paths == null || sceneObj.m_paths[sceneObj.m_iPath] == null)
			return false;

		SpotPath curPath = sceneObj.m_paths[sceneObj.m_iPath];
		curPath.Stop();
		sceneObj.m_x1K = curPath.m_spots[curPath.m_index].m_x * 1000;
		sceneObj.m_y1K = curPath.m_spots[curPath.m_index].m_y * 1000;
		sceneObj.m_pathStarted = false;
		
		return true;
	}

	/// <summary>
	/// Pauses the path only: the object keeps its position and m_pathStarted is not changed.
	/// </summary>
	public bool FuncPausePath()
	{
		if (m_paramObjects.Length != 1)
			return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		G.ParserUID(m_paramObjects[0], ref uidScene, ref uidObj);
		SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
		if (sceneObj == null || sceneObj.m_paths == null || sceneObj.m_paths[sceneObj.m_iPath] == null)
			return false;

		SpotPath curPath = sceneObj.m_paths[sceneObj.m_iPath];
		curPath.Pause();
		
		return true;
	}

	/// <summary>
	/// Item 0 picks the sheet index, 0 when omitted; values outside 0 to 7 fail without changing
	/// the object.
	/// </summary>
	public bool FuncSetSheet()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length > 1)
			return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		G.ParserUID(m_paramObjects[0], ref uidScene, ref uidObj);
		SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
		if (sceneObj == null)
			return false;

		int index = (m_paramItems.Length == 0) ? 0 : Int32.Parse(m_paramItems[0]);
		if (index < 0 || index >= 8)
			return false;

		sceneObj.m_iSheet = index;

		return true;
	}

	/// <summary>
	/// True when the one named object in the current scene is visible (m_visible 1) and its column
	/// and row equal those of any named cell; unknown cell names are skipped.
	/// </summary>
	public bool FuncIsCell()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length == 0)
            return false;

        Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

		SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null || sceneObj.m_visible != 1)
            return false;

		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
		{
			SceneCell cell = sceneObj.FindCell(m_paramItems[i1]);
			if (cell != null && sceneObj.GetCol() == cell.m_col && sceneObj.GetRow() == cell.m_row)
				return true;
		}

		return false;
	}

    /// <summary>
    /// Calls StopAndAbort(false) on each listed object of the current scene; missing ones are
    /// skipped and the call still succeeds.
    /// </summary>
    public bool FuncStop()
    {
        if (m_paramObjects.Length == 0)
            return false;

        Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
        {
            SceneObj sceneObj = scene.FindObject(m_paramObjects[i1]);
            if (sceneObj != null)
                sceneObj.StopAndAbort(false);
        }
        return true;
    }


	/// <summary>
	/// Object 0 walks to the cell named by item 0. Optional arguments: object 1 to face, item 1 a
	/// goal, item 2 a direction (read only when no object 1 is found), and one dialog with a
	/// sentence index.
	/// </summary>
	public bool FuncWalk()
	{
		if (m_paramObjects.Length == 0 || m_paramItems.Length == 0 || m_paramDialogs.Length > 1)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

		SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
		if (sceneObj == null)
			return false;

		SceneCell cell = sceneObj.FindCell(m_paramItems[0]);
		if (cell == null)
			return false;

		int dir = -1;

		SceneObj sceneObj2 = (m_paramObjects.Length >= 2) ? scene.FindObject(m_paramObjects[1]) : null;
		if (sceneObj2 == null && m_paramItems.Length >= 3)
			dir = G.DirNameToDirIndex(m_paramItems[2]);

		// A goal only goes into the message when its state is not -1, and its state at this moment
		// is recorded with it.
		Goal goal = (m_paramItems.Length >= 2) ? scene.FindGoal(m_paramItems[1]) : null;

        Dialog dialog = (m_paramDialogs.Length == 1) ? G.m_game.FindDialog(m_paramDialogs[0]) : null;
		
		Message message = null;
		// A message is built only when something is to happen on arrival; otherwise WalkTo gets
		// null.
		if ((goal != null && goal.m_state != -1) || dialog != null || sceneObj2 != null || dir != -1)
		{
			message = new Message();
			message.m_type = 8;
			message.m_sceneObj = sceneObj2;
			message.m_dir = dir;
			if (goal != null && goal.m_state != -1)
			{
				message.m_goal = goal;
				message.m_curGoalState = goal.m_state;
			}
			if (dialog != null)
			{
				message.m_dialog = dialog.m_uid;
				// The sentence index moves with the arguments: with one object it is item 3, so
				// items ["door", "", "", "4"] give sentence 4; with two objects it is item 2, so
				// ["door", "", "2"] give sentence 2; a missing item gives 0.
				if (m_paramObjects.Length < 2)
					message.m_sentence = (m_paramItems.Length >= 4) ? Int32.Parse(m_paramItems[3]) : 0;
				else
					message.m_sentence = (m_paramItems.Length >= 3) ? Int32.Parse(m_paramItems[2]) : 0;
			}
			message.m_state = 1;
		}

		sceneObj.WalkTo(cell.GetX(), cell.GetY(), message);

		return true;
	}

	/// <summary>
	/// Places the object on the named cell at once, with no walking, in the same thousandths scale;
	/// UpdateEventCell is called after the position changes.
	/// </summary>
	public bool FuncMove()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length != 1)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

		SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
		if (sceneObj == null)
            return false;

		SceneCell cell = sceneObj.FindCell(m_paramItems[0]);
		if (cell == null)
			return false;
		
		sceneObj.m_x1K = cell.GetX() * 1000;
		sceneObj.m_y1K = cell.GetY() * 1000;
		sceneObj.UpdateEventCell();

		return true;
	}

	/// <summary>
	/// Item 0 is the animation, item 1 an optional direction name, item 2 a goal and item 3 a
	/// dialog sentence index; objects with a pending message are refused.
	/// </summary>
	public bool FuncAnim(bool withLock)
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length < 1 || m_paramItems.Length > 4)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

		SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
		if (sceneObj == null || sceneObj.m_message != null)
			return false;

		Anim anim = sceneObj.m_obj.FindAnim(m_paramItems[0]);
		if (anim != null)
		{
			sceneObj.SetCurAnim(anim);
			// The goal name in item 2 is stored even when FindGoal finds nothing; the lock flag is
			// set only when a goal item or a dialog is given.
			if (m_paramItems.Length >= 3)
			{
				if (withLock)
					G.m_game.m_lockedByAnimEvent = true;
				sceneObj.m_animGoal = scene.FindGoal(m_paramItems[2]);
			}
			// The dialog uid is stored without a lookup, and the sentence is set only when item 3
			// exists.
			if (m_paramDialogs.Length == 1)
			{
				if (withLock)
					G.m_game.m_lockedByAnimEvent = true;
				sceneObj.m_animDialog = m_paramDialogs[0];
				if (m_paramItems.Length >= 4)
					sceneObj.m_animSentence = Int32.Parse(m_paramItems[3]);
			}
		}

		// The direction is applied even when the animation name was not found; an empty item 1
		// skips it, so ["WAVE", "", "door"] keeps the current direction.
		if (m_paramItems.Length == 1 || m_paramItems[1] == string.Empty)
			return true;

		sceneObj.SetCurDir(G.DirNameToDirIndex(m_paramItems[1]));

		return true;
	}

	/// <summary>
	/// Turns the first object toward the second; both must be in the current scene and the first
	/// must have no pending message.
	/// </summary>
	public bool FuncLookat()
	{
		if (m_paramObjects.Length != 2)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj1 = scene.FindObject(m_paramObjects[0]);
        if (sceneObj1 == null || sceneObj1.m_message != null)
			return false;

        SceneObj sceneObj2 = scene.FindObject(m_paramObjects[1]);
		if (sceneObj2 == null)
			return false;

		sceneObj1.LookAt(sceneObj2);

		return true;
	}

	/// <summary>
	/// Faces the object left; refused while the object has a pending message, like the other three
	/// direction handlers below.
	/// </summary>
	public bool FuncLeft()
	{
		if (m_paramObjects.Length != 1)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null || sceneObj.m_message != null)
			return false;

		sceneObj.SetCurDir(AnimDir.LEFT);

		return true;
	}

	/// <summary>
	/// Same as FuncLeft, facing right.
	/// </summary>
	public bool FuncRight()
	{
		if (m_paramObjects.Length != 1)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null || sceneObj.m_message != null)
			return false;

		sceneObj.SetCurDir(AnimDir.RIGHT);

		return true;
	}

	/// <summary>
	/// Same as FuncLeft, facing the front.
	/// </summary>
	public bool FuncFront()
	{
		if (m_paramObjects.Length != 1)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null || sceneObj.m_message != null)
			return false;

		sceneObj.SetCurDir(AnimDir.FRONT);

		return true;
	}

	/// <summary>
	/// Same as FuncLeft, facing the back.
	/// </summary>
	public bool FuncBack()
	{
		if (m_paramObjects.Length != 1)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null || sceneObj.m_message != null)
			return false;

		sceneObj.SetCurDir(AnimDir.BACK);

		return true;
	}

	/// <summary>
	/// True when the object's current animation name equals any item exactly.
	/// </summary>
	public bool FuncIsAnim()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length == 0)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null)
			return false;

		Anim anim = sceneObj.GetCurAnim();
		if (anim == null)
			return false;

		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
		{
			if (anim.m_name == m_paramItems[i1])
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when the name of the current direction equals any item.
	/// </summary>
	public bool FuncIsDir()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length == 0)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null)
			return false;

		AnimDir dir = sceneObj.GetCurDir();
		if (dir == null)
			return false;

		string name = dir.GetName();
		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
		{
			if (name == m_paramItems[i1])
				return true;
		}
		return false;
	}

	/// <summary>
	/// Frame indices are compared as decimal text, so frame 3 matches "3" but not "03".
	/// </summary>
	public bool FuncIsFrame()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length == 0)
			return false;

		Scene scene = G.m_game.GetScene();
        if (scene == null)
            return false;

        SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
        if (sceneObj == null)
			return false;

		Frame frame = sceneObj.GetCurFrame();
		if (frame == null)
			return false;

		string name = frame.m_index.ToString();
		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
		{
			if (name == m_paramItems[i1])
				return true;
		}
		return false;
	}

	/// <summary>
	/// Items: post text, optional cell, animation, direction and frame; with a cell the object
	/// walks there first, without one the message is posted at once.
	/// </summary>
	public bool FuncPost()
	{
		if (m_paramObjects.Length != 1 || m_paramItems.Length < 1 || m_paramItems.Length > 5)
			return false;

		Scene scene = G.m_game.GetScene();
		if (scene == null)
			return false;

		SceneObj sceneObj = scene.FindObject(m_paramObjects[0]);
		if (sceneObj == null || sceneObj.m_visible != 1)
			return false;

		SceneCell cell = (m_paramItems.Length > 1) ? sceneObj.FindCell(m_paramItems[1]) : null;

		// explicitAnim records that item 2 named an animation that exists; when it does not, the
		// current animation is used instead and animChanged stays false.
		bool explicitAnim = false;
		bool animChanged = false;
		Anim anim = null;
		if (m_paramItems.Length > 2)
		{
			anim = sceneObj.m_obj.FindAnim(m_paramItems[2]);
			if (anim != null)
				explicitAnim = true;
		}
		if (anim == null)
			anim = sceneObj.GetCurAnim();
		else
			animChanged = true;

		int dir = (m_paramItems.Length > 3) ? G.DirNameToDirIndex(m_paramItems[3]) : -1;

		// The frame stays -2 unless item 4 is given; values below 0 or above m_frameCount become
		// m_frameCount, so with 10 frames "15" and "-1" both give 10.
		int frame = -2;
		if (anim != null && m_paramItems.Length > 4 && m_paramItems[4] != string.Empty)
		{
			frame = Int32.Parse(m_paramItems[4]);
			if (frame < 0 || frame > anim.m_frameCount)
				frame = anim.m_frameCount;
		}

		// Nothing to do without either a cell to walk to or an animation to play.
		if (cell == null && anim == null)
			return false;
	
		Message message = new Message();
		message.m_type        = 7;
		message.m_sceneObj    = sceneObj;
		message.m_post        = m_paramItems[0];
		message.m_anim        = anim;
		message.m_dir         = dir;
		message.m_frame       = frame;

		// The animation and direction changes are applied before the message is attached to the
		// object.
		if (cell == null)
		{
			message.m_state       = 2;	// post anim now
			if (animChanged)
				sceneObj.SetCurAnim(anim);
			if (dir != -1)
				sceneObj.SetCurDir(dir);
			sceneObj.m_message    = message;
		}
		else
		{
			message.m_state = 1;		// walkto and then post anim
			// Without an explicit animation, the fallback animation, direction and frame are
			// cleared from the message before walking.
			if (!explicitAnim)
			{
				message.m_anim = null;
				message.m_dir = -1;
				message.m_frame = -2;
			}
			sceneObj.WalkTo(cell.GetX(), cell.GetY(), message);
		}

		return true;
	}

    /// <summary>
    /// Sets m_sub on the title of the object found by uid (an Obj, not a scene object); no item
    /// resets it to 0.
    /// </summary>
    public bool FuncSetTitle()
    {
        if (m_paramObjects.Length != 1 || m_paramItems.Length > 1)
            return false;

        Obj obj = G.m_game.FindObject(m_paramObjects[0]);
        if (obj == null)
            return false;

        obj.m_title.m_sub = (m_paramItems.Length == 0) ? 0 : Int32.Parse(m_paramItems[0]);
        return true;
    }

    /// <summary>
    /// True when any item equals the name of the last event's sub-object, ignoring case, so
    /// "Handle" matches "handle".
    /// </summary>
    public bool FuncIsSubObj()
    {
        if (m_paramItems.Length == 0 || G.m_game.m_lastEventSubObj == null)
            return false;

        for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
            if (string.Compare(m_paramItems[i1], G.m_game.m_lastEventSubObj.m_name, true) == 0)
                return true;
        }
        return false;
    }
		
	/// <summary>
	/// Item 0 is a sentence id in the dialog's tree; the result is the sentence's visited flag.
	/// </summary>
	public bool FuncSaid()
	{
		if (m_paramDialogs.Length != 1 || m_paramItems.Length != 1)
			return false;

		Dialog dialog = G.m_game.FindDialog(m_paramDialogs[0]);
        if (dialog == null)
             return false;
             
		Sentence sentence = dialog.m_root.FindSentence(Int32.Parse(m_paramItems[0]));
		if (sentence == null)
			return false;

		return sentence.m_visited;
	}

	/// <summary>
	/// True only for a choice sentence currently marked visible; unknown dialogs, ids or non-choice
	/// sentences give false.
	/// </summary>
	public bool FuncHasChoice()
	{
		if (m_paramDialogs.Length != 1 || m_paramItems.Length != 1)
			return false;

        Dialog dialog = G.m_game.FindDialog(m_paramDialogs[0]);
        if (dialog == null)
			return false;

		Sentence sentence = dialog.m_root.FindSentence(Int32.Parse(m_paramItems[0]));
		if (sentence == null || !sentence.m_choice)
			return false;

		return sentence.m_curVisible;
	}

	/// <summary>
	/// Marks a choice sentence visible; an unknown dialog or sentence, or one that is not a choice,
	/// still returns true.
	/// </summary>
	public bool FuncShowChoice()
	{
		if (m_paramDialogs.Length != 1 || m_paramItems.Length != 1)
			return false;

        Dialog dialog = G.m_game.FindDialog(m_paramDialogs[0]);
        if (dialog != null)
		{
			Sentence sentence = dialog.m_root.FindSentence(Int32.Parse(m_paramItems[0]));
			if (sentence != null && sentence.m_choice)
			{
				sentence.m_curVisible = true;
				// A choice may carry a box id in m_onShow; when that box is a PUZZLE it is marked
				// successful here if it has been entered.
				Box box = G.m_game.m_scenario.FindBox(sentence.m_onShow);
				if (box != null && box.m_type == Box.TYPE.PUZZLE)
				{
					if (box.m_enter)
					{
						box.m_success = true;
						G.m_game.Log("success ok from ShowChoice #" + box.m_id.ToString());
					}
					else
					{
						// A puzzle box that was not entered is reported with its unfinished
						// sources, for example "#7/2,4,", and the call returns false while the
						// sentence stays visible.
						string errors = string.Empty;
						for (int i1 = 0; i1 < box.m_sources.Length; i1++) 
						{
							if (!box.m_sources[i1].m_success)
								errors += box.m_sources[i1].m_id.ToString() + ",";
						}

						string msg = "success failed from ShowChoice (box not started) #" + 
									 box.m_id.ToString() + "/" + errors;
						G.Alert(msg);
						G.m_game.Log(msg);
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Hides a choice sentence; unknown dialogs, ids or non-choice sentences are ignored and the
	/// call still succeeds.
	/// </summary>
	public bool FuncHideChoice()
	{
		if (m_paramDialogs.Length != 1 || m_paramItems.Length != 1)
			return false;

        Dialog dialog = G.m_game.FindDialog(m_paramDialogs[0]);
        if (dialog != null)
		{
			Sentence sentence = dialog.m_root.FindSentence(Int32.Parse(m_paramItems[0]));
			if (sentence != null && sentence.m_choice)
			{
				sentence.m_curVisible = false;
			}
		}
		return true;
	}

	/// <summary>
	/// Shows the dialog at index item 0, or 0 when omitted; the dialog uid is passed to ShowDialog
	/// without a lookup here.
	/// </summary>
	public bool FuncTalk()
	{
		if (m_paramDialogs.Length != 1 || m_paramItems.Length > 1)
			return false;

		int index = (m_paramItems.Length == 0) ? 0 : Int32.Parse(m_paramItems[0]);
        G.m_game.ShowDialog(m_paramDialogs[0], index);

        return true;
    }

    /// <summary>
    /// Takes no arguments and returns true after HideDialog.
    /// </summary>
    public bool FuncShutup()
    {
		G.m_game.HideDialog();
        return true;
    }

    /// <summary>
    /// True when any item equals the dialog menu's m_indexParagraph written as decimal text.
    /// </summary>
    public bool FuncIsSubChoice()
    {
		if (m_paramItems.Length == 0)
			return false;

		string paragraphIndex = G.m_game.m_menuDialog.m_indexParagraph.ToString();
		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
		{
			if (m_paramItems[i1] == paragraphIndex)
				return true;		
		}
		return false;
	}

	public bool FuncIsTalking()
	{
		return G.m_game.m_menuDialog.IsActive();
	}

    /// <summary>
    /// The list is copied into a fresh array before ChangeInventoryBar, so the call never receives
    /// this instruction's own array.
    /// </summary>
    public bool FuncSetPlayerList()
    {
        if (m_paramPlayers.Length == 0)
            return false;

        string[] players = new string[m_paramPlayers.Length];
        for (int i1 = 0; i1 < m_paramPlayers.Length; i1++)
            players[i1] = m_paramPlayers[i1];

        G.m_game.ChangeInventoryBar(players);

        return true;
    }

    /// <summary>
    /// True when the current player's uid is in the list; an m_iPlayer of -1 gives false before
    /// indexing.
    /// </summary>
    public bool FuncIsPlayer()
    {
        if (G.m_game.m_iPlayer == -1)
            return false;

        for (int i1 = 0; i1 < m_paramPlayers.Length; i1++)
        {
            if (m_paramPlayers[i1] == G.m_game.m_players[G.m_game.m_iPlayer].m_uid)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Gives the player the object found by uid (possibly null) and clears its scene object; that
    /// is re-resolved only when this player is the current one and a scene is loaded, and the
    /// scroll is then reverted.
    /// </summary>
    public bool FuncControl()
    {
        if (m_paramPlayers.Length != 1 || m_paramObjects.Length != 1)
            return false;

        Player player = G.m_game.FindPlayer(m_paramPlayers[0]);
        if (player == null)
            return false;

        player.m_obj = G.m_game.FindObject(m_paramObjects[0]);
		player.m_sceneObj = null;

		Scene scene = G.m_game.GetScene();
		if (scene != null && player == G.m_game.GetPlayer() && player.m_obj != null)
		{
			player.m_sceneObj = scene.FindObject(player.m_obj);
			scene.RevertScroll();
		}

        return true;
    }

    /// <summary>
    /// Passes the one player uid to ChangePlayer.
    /// </summary>
    public bool FuncSwitch()
    {
        if (m_paramPlayers.Length != 1)
            return false;

        G.m_game.ChangePlayer(m_paramPlayers[0]);

        return true;
    }
    
    /// <summary>
    /// Moves each listed object into the player's inventory: the object is hidden in its scene,
    /// removed from any player holding it, then added to this player.
    /// </summary>
    public bool FuncTake(bool withFx)
    {
        if (m_paramPlayers.Length != 1 || m_paramObjects.Length == 0)
			return false;

        Player player = G.m_game.FindPlayer(m_paramPlayers[0]);
		if (player == null)
            return false;

		// The take effect is dropped whenever the script cannot be run, even for takeWithFx.
		if (!m_script.CanBeRun())
			withFx = false;

        string uidScene = string.Empty;
        string uidObj   = string.Empty;
        for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
        {
            G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            G.m_game.ShowObject(uidScene, uidObj, false);

            // The object is found by its object part only, so the scene part matters only for
            // hiding.
            Obj obj = G.m_game.FindObject(uidObj);
            Player p = obj.GetPlayer();
            if (p != null)
                p.RemoveItem(obj);

            player.AddItem(obj);

			// The effect is added only for objects that have an icon.
			if (withFx && obj.m_icon != null)
				G.m_game.AddTakerFx(obj);
        }
        return true;
    }

    /// <summary>
    /// Same sequence as FuncTake, except the objects go to the dump inventory from GetDump.
    /// </summary>
    public bool FuncDump()
    {
        if (m_paramObjects.Length == 0)
            return false;

        string uidScene = string.Empty;
        string uidObj   = string.Empty;
        for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
        {
            G.ParserUID(m_paramObjects[i1], ref uidScene, ref uidObj);
            G.m_game.ShowObject(uidScene, uidObj, false);

            Obj obj = G.m_game.FindObject(uidObj);
            Player p = obj.GetPlayer();
            if (p != null)
                p.RemoveItem(obj);

            G.m_game.GetDump().AddItem(obj);
        }
        return true;
    }

    /// <summary>
    /// True when the player holds any listed object, each found by uid.
    /// </summary>
    public bool FuncHas()
    {
        if (m_paramPlayers.Length != 1 || m_paramObjects.Length < 1 || m_paramObjects.Length == 0)
			return false;

        Player player = G.m_game.FindPlayer(m_paramPlayers[0]);
		if (player == null)
            return false;

		for (int i1 = 0; i1 < m_paramObjects.Length; i1++)
        {
			if (player.HasItem(G.m_game.FindObject(m_paramObjects[i1])))
                return true;
		} 
		return false;
    }

	/// <summary>
	/// Selects a scene object, optionally with a named sub-object, on behalf of a player; the
	/// object must be in the current scene and must not be the player's own scene object.
	/// </summary>
	public bool FuncSelectEx()
	{
		if (m_paramPlayers.Length != 1 || m_paramObjects.Length != 1 || m_paramItems.Length > 1)
            return false;

		Scene scene = G.m_game.GetScene();
		if (scene == null)
            return false;

		Player player = G.m_game.FindPlayer(m_paramPlayers[0]);
        if (player == null)
            return false;

		string uidScene = string.Empty;
		string uidObj = string.Empty;
		G.ParserUID(m_paramObjects[0], ref uidScene, ref uidObj);
        SceneObj sceneObj = G.m_game.FindSceneObject(uidScene, uidObj);
        if (sceneObj == null || sceneObj == player.m_sceneObj || sceneObj.m_scene != scene)
            return false;

		SubObj subObj = (m_paramItems.Length == 0) ? null : sceneObj.m_obj.FindSubObj(m_paramItems[0]);

        // A linked cell on the player's scene object makes the player walk there before the
        // selection; without one the player is stopped and OnSelectEx runs at once.
        SceneCell linkedCell = player.m_sceneObj.FindLinkedCellForSelect(sceneObj.m_obj);
        if (linkedCell == null)
        {
			player.m_sceneObj.Stop();
            G.m_game.OnSelectEx(sceneObj.m_obj, subObj);
        }
        else
        {
	        Message message = new Message();
			message.m_type  = 2;
			message.m_player = player;
			message.m_sceneObj = sceneObj;
			message.m_subObj  = subObj;
			// The animation and direction to use on arrival come from the linked cell, with the
			// animation looked up on the player's object.
			message.m_anim = player.m_obj.FindAnim(linkedCell.m_linkSelObj_anim);
			message.m_dir  = linkedCell.m_linkSelObj_dir;
			message.m_frame = -2;
			message.m_state = 1;	// walkto

            player.m_sceneObj.WalkTo(linkedCell.GetX(), linkedCell.GetY(), message);
        }

		 return true;
	}
	
	/// <summary>
	/// Turns scrolling on for the player and calls RevertScroll on the current scene when one
	/// exists.
	/// </summary>
	public bool FuncEnableScrolling()
	{
		if (m_paramPlayers.Length != 1)
            return false;

		Player player = G.m_game.FindPlayer(m_paramPlayers[0]);
        if (player == null)
            return false;

        player.m_hasScroll = true;

        Scene scene = G.m_game.GetScene();
        if (scene != null)
        	scene.RevertScroll();

		return true;
	}
	
	/// <summary>
	/// Turns scrolling off; unlike FuncEnableScrolling, the scene scroll is not touched.
	/// </summary>
	public bool FuncDisableScrolling()
	{
		if (m_paramPlayers.Length != 1)
            return false;

		Player player = G.m_game.FindPlayer(m_paramPlayers[0]);
        if (player == null)
            return false;

        player.m_hasScroll = false;

		return true;
	}

    
    /// <summary>
    /// Locks input, hides the bar and clears the object held by the cursor.
    /// </summary>
    public bool FuncLock()
    {        
        G.m_game.m_locked = true;
        G.m_game.m_barVisible = false;
        G.m_game.m_cursorObj = null;
        return true;
    }

    /// <summary>
    /// Unlocks input and hides the bar; the cursor object is not restored.
    /// </summary>
    public bool FuncUnlock()
    {
        G.m_game.m_locked = false;
        G.m_game.m_barVisible = false;
        return true;
    }

	/// <summary>
	/// Same pattern as FuncLock for the inventory lock.
	/// </summary>
	public bool FuncLockInventory()
    {        
        G.m_game.m_inventoryLocked = true;
        G.m_game.m_barVisible = false;
        G.m_game.m_cursorObj = null;
        return true;
    }

    /// <summary>
    /// Same pattern as FuncUnlock for the inventory lock.
    /// </summary>
    public bool FuncUnlockInventory()
    {
        G.m_game.m_inventoryLocked = false;
        G.m_game.m_barVisible = false;
        return true;
    }

	public bool FuncShowInventoryIcon()
	{
		G.m_game.m_touchInventoryIconAlwaysVisible = true;
		return true;
	}

	public bool FuncHideInventoryIcon()
	{
		G.m_game.m_touchInventoryIconAlwaysVisible = false;
		return true;
	}

    /// <summary>
    /// Fails at once when the script cannot be run; otherwise each sound found by name gets
    /// PrePlay(1.0f) and unknown names are skipped.
    /// </summary>
    public bool FuncPlaySound()
    {
		if (!m_script.CanBeRun())
			return false;

        if (m_paramItems.Length == 0)
            return false;

		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
        {
            Sound sound = G.m_game.FindSound(m_paramItems[i1]);
            if (sound != null)
                sound.PrePlay(1.0f);
		}
		return true;
    }

    /// <summary>
    /// Fails at once when the script cannot be run; otherwise stops each named sound.
    /// </summary>
    public bool FuncStopSound()
    {
		if (!m_script.CanBeRun())
			return false;

        if (m_paramItems.Length == 0)
            return false;

		for (int i1 = 0; i1 < m_paramItems.Length; i1++)
		{
			// An empty item stops every sound and ends the loop, so ["a", "", "b"] stops "a", then
			// all sounds, and never looks up "b".
			if (m_paramItems[i1] == string.Empty)
			{
				G.m_game.StopAllSounds();
				return true;
			}

	        Sound sound = G.m_game.FindSound(m_paramItems[i1]);
    	    if (sound != null)
        	    sound.Stop();
		}
		return true;
    }


    /// <summary>
    /// Item 0 is the song and item 1 a fade-in value divided by 100 and passed through G.Clamp (for
    /// example "250" gives 2.5 before G.Clamp); without item 1 the fade-in is 1.0.
    /// </summary>
    public bool FuncPlaySong()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        float fadeInTime = (m_paramItems.Length == 1) ? 1.0f
                                : G.Clamp(Int32.Parse(m_paramItems[1]) / 100.0f);

        // PlaySong's own result becomes the instruction's result.
        return G.m_game.PlaySong(m_paramItems[0], fadeInTime);
    }

    /// <summary>
    /// The optional item 0 is a fade-out in milliseconds, "500" gives 0.5 before G.Clamp; no item
    /// gives 0, and there is no argument count check.
    /// </summary>
    public bool FuncStopSong()
    {
        float fadeOutTime = (m_paramItems.Length == 0) ? 0.0f
								: G.Clamp(Int32.Parse(m_paramItems[0]) / 1000.0f);
        	
        G.m_game.StopCurrentSong(fadeOutTime);

		return true;
	}

    /// <summary>
    /// Item 0 is the volume in percent and item 1 the transition time in milliseconds: ["50",
    /// "2000"] gives 0.5 and 2.0 before G.Clamp, and a missing item 1 gives 0.
    /// </summary>
    public bool FuncSetSongVolume()
    {
        if (m_paramItems.Length < 1 || m_paramItems.Length > 2)
            return false;

        float volume = G.Clamp(Int32.Parse(m_paramItems[0]) / 100.0f);
        float time = (m_paramItems.Length == 1) ? 0.0f
							: G.Clamp(Int32.Parse(m_paramItems[1]) / 1000.0f);

		G.m_game.SetCurrentSongVolume(volume, time);

		return true;
	}

    /// <summary>
    /// Shows the text through G.Alert and also writes it to the Unity console with Debug.Log.
    /// </summary>
    public bool FuncAlert()
    {
        if (m_paramItems.Length != 1)
            return false;

		G.Alert(m_paramItems[0]);

        Debug.Log(m_paramItems[0]);
        return true;
    }

    /// <summary>
    /// Values stored in m_command, whose field defaults to ELSE.
    /// </summary>
    public enum COMMAND : int
    {
        ELSE,
        ELSEIF,
        ELSEIFNOT,
        END,
        IF,
        IFNOT,
        RETURN,
        GOTO,
    };
}
