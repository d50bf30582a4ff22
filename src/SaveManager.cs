/*
 * Holds the player's progress and settings in private fields and round-trips them through a JSON
 * object. Each public setter stores its value and then calls the inherited Save, so every
 * assignment through a property triggers a save, while getters only read the field. Init fills the
 * fields from JSON and ToJSON writes them back under the same keys. Reset restores starting
 * values. Neither Init nor Reset goes through the setters, so neither calls Save. The two integer
 * lists are copied element by element in both directions.
 */
using System.Collections.Generic;
using AlreNor.Libs;
using AlreNor.Libs.JSON;
using AlreNor.Services.CustomUserData;
using AlreNor.Services.DevTools;
using Cache = AlreNor.Services.DevTools.Cache;

public class SaveManager : DataSaveModule {
    public SaveManager() : base(-1, Cache.TIME_UNIT.Seconds) { }

    #region VARIABLES_SAVE
    private int _currentStage = 0;

    private int _colorChosen;

    /// <summary>
    /// The day counter starts at 1, not 0, both here and in Reset.
    /// </summary>
    private int _day = 1;
    private int _nbBonusMoney;
    private int _nbBonusCooldown;
    private int _timerMoney;
    private int _timerCoolDown;
    private int _premiumMoney;
    private int _abtestads;

    private double _totalCoins;
    private double _coins;
    private double _timeStamp;

    private List<int> _upgradablesLevels = new List<int>();
    private List<int> _coolDowns = new List<int>();

    /// <summary>
    /// Vibration defaults to on here, in Reset, and through the true passed to GetBool in Init.
    /// </summary>
    private bool _vibrate = true;
    private bool _sound;
    /// <summary>
    /// The field itself starts false, but Init passes true to GetBool for this key and Reset sets
    /// it to true.
    /// </summary>
    private bool _firstTime;
    #endregion

    #region GETTERS_SETTERS
    public int CurrentStage {
        set {
            _currentStage = value;
            Save();
        }
        get { return _currentStage; }
    }

    public int ColorChosen {
        get { return _colorChosen; }
        set {
            _colorChosen = value;
            Save();
        }
    }

    public int NbBonusMoney {
        get { return _nbBonusMoney; }
        set {
            _nbBonusMoney = value;
            Save();
        }
    }

    public int NbBonusCooldown {
        get { return _nbBonusCooldown; }
        set {
            _nbBonusCooldown = value;
            Save();
        }
    }

    public int TimerMoney {
        get { return _timerMoney; }
        set {
            _timerMoney = value;
            Save();
        }
    }

    public int TimerCooldown {
        set {
            _timerCoolDown = value;
            Save();
        }
        get { return _timerCoolDown; }
    }

    public int Day {
        set {
            _day = value;
            Save();
        }
        get { return _day; }
    }

    public int PremiumMoney {
        set {
            _premiumMoney = value;
            Save();
        }
        get { return _premiumMoney; }
    }

    public int AbTestAds {
        set {
            _abtestads = value;
            Save();
        }
        get { return _abtestads; }
    }

    public double TotalCoins {
        set {
            _totalCoins = value;
            Save();
        }
        get { return _totalCoins; }
    }

    public double Coins {
        set {
            _coins = value;
            Save();
        }
        get { return _coins; }
    }

    public double TimeStamp {
        set {
            _timeStamp = value;
            Save();
        }
        get { return _timeStamp; }
    }

    /// <summary>
    /// The setter replaces the whole list and saves. Code that adds or changes elements through the
    /// getter edits the same list object in place, and no Save runs.
    /// </summary>
    public List<int> UpgradablesLevels {
        set {
            _upgradablesLevels = value;
            Save();
        }
        get { return _upgradablesLevels; }
    }

    public List<int> CoolDowns {
        get { return _coolDowns; }
        set {
            _coolDowns = value;
            Save();
        }
    }

    public bool Vibrate {
        get { return _vibrate; }
        set {
            _vibrate = value;
            Save();
        }
    }

    public bool Sound {
        get { return _sound; }
        set {
            _sound = value;
            Save();
        }
    }

    public bool FirstTime {
        get { return _firstTime; }
        set {
            _firstTime = value;
            Save();
        }
    }
    #endregion

    /// <summary>
    /// Fields are assigned directly rather than through the setters, so loading does not trigger a
    /// save for each key. The key strings must match those written in ToJSON.
    /// </summary>
    public override void Init(JSONObject json) {
        _currentStage = json["currentStage"].AsInt;
        _colorChosen = json["colorChosen"].AsInt;
        _nbBonusMoney = json["nbBonusMoney"].AsInt;
        _nbBonusCooldown = json["nbBonusCooldown"].AsInt;
        _timerMoney = json["timerMoney"].AsInt;
        _timerCoolDown = json["timerCoolDown"].AsInt;
        _day = json["day"].AsInt;
        _premiumMoney = json["premiumMoney"].AsInt;
        _abtestads = json["abtestads"].AsInt;

        _totalCoins = json["totalCoins"].AsDouble;
        _coins = json["coins"].AsDouble;
        _timeStamp = json["timeStamp"].AsDouble;

        _vibrate = json.GetBool("vibrate", true);
        _sound = json.GetBool("sound");
        _firstTime = json.GetBool("firstTime",true);
        
        // Each list is rebuilt from scratch, so earlier contents are discarded. Every JSON element
        // is added as an int: an array [2, 0, 5] yields a three-element list with those values in
        // the same order.
        var jsonArray = json["upgradablesLevels"].AsArray;
        var values = new List<int>();
        for (var i = 0; i < jsonArray.Count; i++) {
            values.Add(jsonArray[i]);
        }
        _upgradablesLevels = values;

        jsonArray = json["coolDowns"].AsArray;
        values = new List<int>();
        for (var i = 0; i < jsonArray.Count; i++) {
            values.Add(jsonArray[i]);
        }
        _coolDowns = values;
    }

    /// <summary>
    /// The two arrays are built before the object literal so they can be inserted as ready JSON
    /// values.
    /// </summary>
    public override JSONObject ToJSON() {
        var upgradableData = new JSONArray();

        // A null list is replaced with an empty one before copying. The output therefore always
        // contains both array keys, and a null _coolDowns is written as "coolDowns": [].
        if (_upgradablesLevels == null) {
            _upgradablesLevels = new List<int>();
        }

        for (var i = 0; i < _upgradablesLevels.Count; i++) {
            upgradableData.Add(_upgradablesLevels[i]);
        }

        var coolDownData = new JSONArray();

        if (_coolDowns == null) {
            _coolDowns = new List<int>();
        }

        for (var i = 0; i < _coolDowns.Count; i++) {
            coolDownData.Add(_coolDowns[i]);
        }

        // Ints, doubles and bools are written as plain values under the keys Init reads, so a
        // saved object loads back into the same field values.
        return new JSONObject {
            {"currentStage", _currentStage},
            {"colorChosen", _colorChosen},
            {"nbBonusMoney", _nbBonusMoney},
            {"nbBonusCooldown", _nbBonusCooldown},
            {"timerMoney", _timerMoney},
            {"timerCoolDown", _timerCoolDown},
            {"day", _day},
            {"premiumMoney", _premiumMoney},
            {"abtestads", _abtestads},
            {"totalCoins", _totalCoins},
            {"coins", _coins},
            {"timeStamp", _timeStamp},
            {"upgradablesLevels", upgradableData},
            {"coolDowns", coolDownData},
            {"vibrate", _vibrate},
            {"sound", _sound},
            {"firstTime", _firstTime }
        };
    }

    /// <summary>
    /// Fields are assigned directly, so this method calls no Save by itself. The lists get fresh
    /// empty instances, so references taken earlier through the getters no longer point at the
    /// stored lists.
    /// </summary>
    public override void Reset() {
        _currentStage = 0;
        _premiumMoney = 0;
        _coins = 0;
        _totalCoins = 0;
        _nbBonusCooldown = 0;
        _nbBonusMoney = 0;
        _timeStamp = 0;
        _colorChosen = 0;
        _day = 1;
        _abtestads = 0;
        _upgradablesLevels = new List<int>();
        _coolDowns = new List<int>();

        _vibrate = true;
        _sound = false;
        _firstTime = true;
    }
    
    public string GetStats() {
        return string.Empty;
    }
}
