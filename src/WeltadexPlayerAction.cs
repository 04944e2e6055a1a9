using UnityEngine;

/// <summary>
/// One of the player's actions. Setting a parameter to a non-zero value arms the timeout, which
/// WeltadexThirdPersonController.timeOutActions counts down before stop(true) ends the action; a
/// timeout of -1 never ends it.
/// </summary>
[System.Serializable]
public class WeltadexPlayerAction
{
    public string name;
    public float timeOutTime;
    public bool timeOut;
    public float timeOutIn;
    public bool performanceStarted;
    private int _intParameter;
    private bool _boolParameter;

    public WeltadexPlayerAction(string _name, float _timeOut)
    {
        name = _name;
        timeOutTime = _timeOut;
    }

    public int intParameter
    {
        get { return _intParameter; }
        set { _intParameter = value; arm(); }
    }

    public bool boolParameter
    {
        get { return _boolParameter; }
        set { _boolParameter = value; arm(); }
    }

    public bool isSet
    {
        get { return _intParameter != 0 || _boolParameter; }
    }

    private void arm()
    {
        timeOut = isSet;
        timeOutIn = isSet ? timeOutTime : 0;
    }

    public void stop(bool timedOut)
    {
        if (timedOut) WeltadexGame.warningLog("Action " + name + " timed out.");
        _intParameter = 0;
        _boolParameter = false;
        performanceStarted = false;
        arm();
    }
}
