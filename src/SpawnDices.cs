/*
 * Spawns physics dice for one of two dice sets, chosen by which panel is active: indices 0–6
 * belong to PanelDnD and 7 onward to PanelDescent. DiceCounter holds how many of each prefab to
 * drop. Toggle listeners copy each toggle's state into a bool field that Spawn reads. Spawn clears
 * every object tagged "Dice" before instantiating the enabled types, and KickDices later shoves
 * whatever is on the table. Counts, toggles and the active panel are stored in PlayerPrefs as
 * space-separated text, written when the settings panel closes and read at Start. The code expects
 * at least three AudioSource components on this object: index 0 plays after a roll, 1 on UI
 * actions, 2 on a kick.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class SpawnDices : MonoBehaviour {

    /// <summary>
    /// Prefabs by slot. DiceCounter, the toggle bools and the count texts all use these same
    /// indices, so reordering this array changes which toggle and label drive each prefab.
    /// </summary>
    public GameObject[] Dices;
    public Toggle DropD4, DropD6, DropD8, DropD10, DropD12, DropD20, DropD100, DropAttack, DropDefBlack, DropDefGray, DropDefBrown, DropPowRed, DropPowYellow, DropPowGreen;

    /// <summary>
    /// Mirrors of the toggles, written only by the listeners in Inicialize. Spawn reads these
    /// fields, not the Toggle components.
    /// </summary>
    bool d4 = true, d6 = true, d8 = true, d10 = true, d12 = true, d20 = true, d100 = true;
    bool attack = true, defblack = true, defgray = true, defbrown = true, powred = true, powyellow = true, powgreen = true;

    /// <summary>
    /// Number of each Dices entry to spawn. Plus keeps an entry at or below 10 and Minus at or
    /// above 0, but a loaded save is taken as stored.
    /// </summary>
    List<int> DiceCounter;

    /// <summary>
    /// Inicialize must run before LoadGame, so that setting a toggle's isOn while loading fires the
    /// listener and updates the matching bool. GenerateDiceCount must also run first, so every
    /// count defaults to 1 when no save exists.
    /// </summary>
    private void Start()
    {
        Inicialize();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        GenerateDiceCount(Dices.Length);
        LoadGame();
    }

    private void Inicialize()
    {
        // Each listener stores the new value and plays the click sound, so a toggle changed from
        // code also clicks.
        DropD4.onValueChanged.AddListener(delegate(bool value) {
            this.d4 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropD6.onValueChanged.AddListener(delegate(bool value) {
            this.d6 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropD8.onValueChanged.AddListener(delegate(bool value) {
            this.d8 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropD10.onValueChanged.AddListener(delegate(bool value) {
            this.d10 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropD12.onValueChanged.AddListener(delegate (bool value) {
            this.d12 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropD20.onValueChanged.AddListener(delegate(bool value) {
            this.d20 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropD100.onValueChanged.AddListener(delegate(bool value) {
            this.d100 = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropAttack.onValueChanged.AddListener(delegate(bool value) {
            this.attack = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropDefBlack.onValueChanged.AddListener(delegate(bool value) {
            this.defblack = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropDefGray.onValueChanged.AddListener(delegate(bool value) {
            this.defgray = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropDefBrown.onValueChanged.AddListener(delegate(bool value) {
            this.defbrown = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropPowRed.onValueChanged.AddListener(delegate(bool value) {
            this.powred = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropPowYellow.onValueChanged.AddListener(delegate(bool value) {
            this.powyellow = value;
            GetComponents<AudioSource>()[1].Play();
        });
        DropPowGreen.onValueChanged.AddListener(delegate(bool value) {
            this.powgreen = value;
            GetComponents<AudioSource>()[1].Play();
        });
        
    }

    public GameObject Settings, PanelDnD, PanelDescent, PanelAbout;

    /// <summary>
    /// The active panel decides which set Spawn and SaveMode work on.
    /// </summary>
    public void EnableDnD()
    {
        PanelDescent.SetActive(false);
        PanelDnD.SetActive(true);
        GetComponents<AudioSource>()[1].Play();
    }

    public void EnableDescent()
    {
        PanelDescent.SetActive(true);
        PanelDnD.SetActive(false);
        GetComponents<AudioSource>()[1].Play();
    }

    /// <summary>
    /// Only the two landscape device orientations change the screen. Portrait, face-up and unknown
    /// readings leave the current orientation as it is.
    /// </summary>
    void FixedUpdate () {
        if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
        {
            Screen.orientation = ScreenOrientation.LandscapeLeft;
        }
        else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight)
        {
            Screen.orientation = ScreenOrientation.LandscapeRight;
        }

    }

    private void Awake()
    {
        // vSync is switched off because Unity ignores targetFrameRate while vSync is on.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
    }

    private void GenerateDiceCount(int count)
    {
        // One entry of 1 per prefab, so a first roll drops one die of each enabled type.
        DiceCounter = new List<int>();
        for (int i = 0; i < count; i++)
        {
            DiceCounter.Add(1);
        }
    }

    public Text d4Text, d6Text, d8Text, d10Text, d12Text, d20Text, d100Text, AttackText, DefBlackText, DefGrayText, DefBrownText, PowRedText, PowYellowText, PowGreenText;
    
    /// <summary>
    /// Every tagged die is destroyed first, so each roll replaces the last one. If neither dice
    /// panel is active, nothing spawns and only the roll sound plays.
    /// </summary>
    public void Spawn()
    {
        GameObject[] ActiveDices = GameObject.FindGameObjectsWithTag("Dice");
        foreach(GameObject dice in ActiveDices)
        {
            Destroy(dice);
        }

        if (PanelDnD.activeSelf)
        {
            // Slots 0–6 are hard-coded here, so Dices and DiceCounter need at least seven entries.
            for (var i = 0; i < 7; i++)
            {
                if (i == 0 && d4 == false) continue;
                if (i == 1 && d6 == false) continue;
                if (i == 2 && d8 == false) continue;
                if (i == 3 && d10 == false) continue;
                if (i == 4 && d12 == false) continue;
                if (i == 5 && d20 == false) continue;
                if (i == 6 && d100 == false) continue;

                for (var j = 0; j < DiceCounter[i]; j++)
                {
                    // Each die starts 1.5 units up in a small random area with a random rotation,
                    // and is pushed with force 250 along this object's right axis.
                    var pos = new Vector3(Random.Range(-1.3f, -1f), 1.5f, Random.Range(0.2f, -0.5f));
                    var rot = Random.rotation;
                    var dice = Instantiate(Dices[i], pos, rot) as GameObject;
                    dice.GetComponent<Rigidbody>().AddForce(transform.right * 250);
                }
            }
        }
        else if (PanelDescent.activeSelf)
        {
            // Only slots 7–13 have a toggle check, so any prefab past index 13 always spawns its
            // full count.
            for (var i = 7; i < Dices.Length; i++)
            {
                if (i == 7 && attack == false) continue;
                if (i == 8 && defblack == false) continue;
                if (i == 9 && defgray == false) continue;
                if (i == 10 && defbrown == false) continue;
                if (i == 11 && powred == false) continue;
                if (i == 12 && powyellow == false) continue;
                if (i == 13 && powgreen == false) continue;

                for (var j = 0; j < DiceCounter[i]; j++)
                {
                    var pos = new Vector3(Random.Range(-1.3f, -1f), 1.5f, Random.Range(0.2f, -0.5f));
                    var rot = Random.rotation;
                    var dice = Instantiate(Dices[i], pos, rot) as GameObject;
                    dice.GetComponent<Rigidbody>().AddForce(transform.right * 250);
                }
            }
        }

        // The roll sound is delayed 0.2 s so it follows the dice instead of starting with the tap.
        GetComponents<AudioSource>()[0].PlayDelayed(0.2f);
    }

    public void AboutPanel()
    {
        GetComponents<AudioSource>()[1].Play();
        PanelAbout.SetActive(!PanelAbout.activeSelf);
    }

    /// <summary>
    /// True while a kick is cooling down. StartKick ignores calls made during that time.
    /// </summary>
    bool Kicked = false;

    public void KickDices()
    {
        StartCoroutine(StartKick());
    }

    /// <summary>
    /// A second kick within 0.3 s does nothing. WaitForSeconds runs on scaled time, so while
    /// ShowSettings has timeScale at 0 an active cooldown does not end until play resumes.
    /// </summary>
    private IEnumerator StartKick()
    {
        if (Kicked == false)
        {
            Kicked = true;
            GetComponents<AudioSource>()[2].Play();
            GameObject[] ActiveDices = GameObject.FindGameObjectsWithTag("Dice");
            foreach (GameObject dice in ActiveDices)
            {
                // A random shove of up to 40 in any direction, plus 150 along this object's up
                // axis, so the dice jump and tumble.
                dice.GetComponent<Rigidbody>().AddForce(Random.insideUnitSphere * 40);
                dice.GetComponent<Rigidbody>().AddForce(transform.up * 150);
            }
            yield return new WaitForSeconds(0.3f);
            Kicked = false;
        }
    }

    /// <summary>
    /// Returns true when the active set holds 30 or more dice in total. The set is chosen from
    /// PanelDescent, so with neither panel active the slot 0–6 total is used. Example: counts of
    /// 10, 10, 10 in slots 0–2 give 30, so the result is true.
    /// </summary>
    private bool MaxDices()
    {
        if (!PanelDescent.activeSelf)
        {
            if (DiceCounter[0] + DiceCounter[1] + DiceCounter[2] + DiceCounter[3] + DiceCounter[4] + DiceCounter[5] + DiceCounter[6] >= 30)
                return true;
        }
        else
        {
            if (DiceCounter[7] + DiceCounter[8] + DiceCounter[9] + DiceCounter[10] + DiceCounter[11] + DiceCounter[12] + DiceCounter[13] >= 30)
                return true;
        }
        return false;
    }

    /// <summary>
    /// The click plays even when nothing changes. At 10 the count stays 10 and the text is not
    /// touched.
    /// </summary>
    public void Plus(int dice)
    {
        GetComponents<AudioSource>()[1].Play();
        if (DiceCounter[dice] >= 10) return;
        DiceCounter[dice]++;
        Updatetext(dice);
    }

    /// <summary>
    /// A count of 0 means Spawn drops none of that type, even when its toggle is on.
    /// </summary>
    public void Minus(int dice)
    {
        GetComponents<AudioSource>()[1].Play();
        if (DiceCounter[dice] <= 0) return;
        DiceCounter[dice]--;
        Updatetext(dice);
    }

    /// <summary>
    /// Indices outside 0–13 update no label.
    /// </summary>
    private void Updatetext(int i)
    {
        switch (i) {
            case 0:
                d4Text.text = DiceCounter[i].ToString();
                break;
            case 1:
                d6Text.text = DiceCounter[i].ToString();
                break;
            case 2:
                d8Text.text = DiceCounter[i].ToString();
                break;
            case 3:
                d10Text.text = DiceCounter[i].ToString();
                break;
            case 4:
                d12Text.text = DiceCounter[i].ToString();
                break;
            case 5:
                d20Text.text = DiceCounter[i].ToString();
                break;
            case 6:
                d100Text.text = DiceCounter[i].ToString();
                break;
            case 7:
                AttackText.text = DiceCounter[i].ToString();
                break;
            case 8:
                DefBlackText.text = DiceCounter[i].ToString();
                break;
            case 9:
                DefGrayText.text = DiceCounter[i].ToString();
                break;
            case 10:
                DefBrownText.text = DiceCounter[i].ToString();
                break;
            case 11:
                PowRedText.text = DiceCounter[i].ToString();
                break;
            case 12:
                PowYellowText.text = DiceCounter[i].ToString();
                break;
            case 13:
                PowGreenText.text = DiceCounter[i].ToString();
                break;
        }
    }

    /// <summary>
    /// Four keys are written: the counts, both toggle sets and the panel mode. LoadGame reads the
    /// same four keys back.
    /// </summary>
    public void SaveGame()
    {
        PlayerPrefs.SetString("DiceCounter", DiceCounterToString(DiceCounter));
        PlayerPrefs.SetString("DnDToggles", DndToggles());
        PlayerPrefs.SetString("DescentToggles", DescentToggles());
        PlayerPrefs.SetString("Mode", SaveMode());
    }

    string SaveMode()
    {
        // Produces, for example, "True False", which LoadMode parses back with Convert.ToBoolean.
        return PanelDescent.activeSelf + " " + PanelDnD.activeSelf;
    }

    void LoadMode()
    {
        var md = PlayerPrefs.GetString("Mode");
        // With no saved mode, or fewer than two words, the panels keep their scene state.
        if (string.IsNullOrEmpty(md))
            return;
        string[] mds = md.Split(' ');
        if (mds.Length < 2)
            return;
        PanelDescent.SetActive(System.Convert.ToBoolean(mds[0]));
        PanelDnD.SetActive(System.Convert.ToBoolean(mds[1]));
    }

    string DndToggles()
    {
        // Seven True/False words in slot order 0–6. LoadDndToggles reads them by the same
        // position.
        return DropD4.isOn + " " + DropD6.isOn + " " + DropD8.isOn + " " + DropD10.isOn + " " + DropD12.isOn + " " + DropD20.isOn + " " + DropD100.isOn;
    }
    string DescentToggles()
    {
        return DropAttack.isOn + " " + DropDefBlack.isOn + " " + DropDefGray.isOn + " " + DropDefBrown.isOn + " " + DropPowRed.isOn + " " + DropPowYellow.isOn + " " + DropPowGreen.isOn;
    }

    /// <summary>
    /// With no saved key, GetString returns an empty string and Split gives a single empty piece.
    /// That piece is skipped, and padding sets the other six toggles to true.
    /// </summary>
    void LoadDndToggles()
    {
        var tg = PlayerPrefs.GetString("DnDToggles");
        List<string> tgs = tg.Split(' ').ToList();
        // Padding with "true" means any toggle missing from a shorter save comes back switched on.
        while (tgs.Count < 7)
            tgs.Add("true");

        if (!string.IsNullOrEmpty(tgs[0]))
            DropD4.isOn = System.Convert.ToBoolean(tgs[0]);

        if (!string.IsNullOrEmpty(tgs[1]))
            DropD6.isOn = System.Convert.ToBoolean(tgs[1]);

        if (!string.IsNullOrEmpty(tgs[2]))
            DropD8.isOn = System.Convert.ToBoolean(tgs[2]);

        if (!string.IsNullOrEmpty(tgs[3]))
            DropD10.isOn = System.Convert.ToBoolean(tgs[3]);

        if (!string.IsNullOrEmpty(tgs[4]))
            DropD12.isOn = System.Convert.ToBoolean(tgs[4]);

        if (!string.IsNullOrEmpty(tgs[5]))
            DropD20.isOn = System.Convert.ToBoolean(tgs[5]);

        if (!string.IsNullOrEmpty(tgs[6]))
            DropD100.isOn = System.Convert.ToBoolean(tgs[6]);
    }

    void LoadDescentToggles()
    {
        // Same format and padding rules as LoadDndToggles, for slots 7–13 in the same order as
        // DescentToggles.
        var tg = PlayerPrefs.GetString("DescentToggles");
        List<string> tgs = tg.Split(' ').ToList();
        while (tgs.Count < 7)
            tgs.Add("true");

        if (!string.IsNullOrEmpty(tgs[0]))
            DropAttack.isOn = System.Convert.ToBoolean(tgs[0]);

        if (!string.IsNullOrEmpty(tgs[1]))
            DropDefBlack.isOn = System.Convert.ToBoolean(tgs[1]);

        if (!string.IsNullOrEmpty(tgs[2]))
            DropDefGray.isOn = System.Convert.ToBoolean(tgs[2]);

        if (!string.IsNullOrEmpty(tgs[3]))
            DropDefBrown.isOn = System.Convert.ToBoolean(tgs[3]);

        if (!string.IsNullOrEmpty(tgs[4]))
            DropPowRed.isOn = System.Convert.ToBoolean(tgs[4]);

        if (!string.IsNullOrEmpty(tgs[5]))
            DropPowYellow.isOn = System.Convert.ToBoolean(tgs[5]);

        if (!string.IsNullOrEmpty(tgs[6]))
            DropPowGreen.isOn = System.Convert.ToBoolean(tgs[6]);
    }

    /// <summary>
    /// Counts are replaced only when a save exists. A shorter saved list is padded with 1 up to
    /// Dices.Length. The label block below reads indices 0–13. Toggles load before the mode, so
    /// their listeners run while the saved panel state is not yet applied.
    /// </summary>
    public void LoadGame()
    {
        var dc = PlayerPrefs.GetString("DiceCounter");
        if (!string.IsNullOrEmpty(dc))
        {
            DiceCounter = StringToDiceCounter(dc);
            while (DiceCounter.Count < Dices.Length)
                DiceCounter.Add(1);

            d4Text.text = DiceCounter[0].ToString();
            d6Text.text = DiceCounter[1].ToString();
            d8Text.text = DiceCounter[2].ToString();
            d10Text.text = DiceCounter[3].ToString();
            d12Text.text = DiceCounter[4].ToString();
            d20Text.text = DiceCounter[5].ToString();
            d100Text.text = DiceCounter[6].ToString();
            AttackText.text = DiceCounter[7].ToString();
            DefBlackText.text = DiceCounter[8].ToString();
            DefGrayText.text = DiceCounter[9].ToString();
            DefBrownText.text = DiceCounter[10].ToString();
            PowRedText.text = DiceCounter[11].ToString();
            PowYellowText.text = DiceCounter[12].ToString();
            PowGreenText.text = DiceCounter[13].ToString();
        }
        LoadDescentToggles();
        LoadDndToggles();
        LoadMode();
    }

    string DiceCounterToString(List<int> dc)
    {
        // For example, [1, 0, 3] becomes "1 0 3". Trim drops the trailing space.
        return dc.Aggregate(string.Empty, (current, i) => current + i.ToString() + " ").Trim();
    }

    List<int> StringToDiceCounter(string s)
    {
        // Empty pieces are dropped, so repeated spaces are tolerated. A non-numeric piece makes
        // Convert.ToInt32 throw FormatException.
        return s.Split(' ').Where(ss => !string.IsNullOrEmpty(ss)).Select(ss => System.Convert.ToInt32(ss)).ToList();
    }

    /// <summary>
    /// Opening settings pauses physics and coroutines through timeScale 0. Closing resumes them and
    /// saves, so nothing is stored until the panel closes. The About panel is hidden either way.
    /// </summary>
    public void ShowSettings()
    {
        PanelAbout.SetActive(false);
        if (Settings.activeSelf == true)
        {
            Settings.SetActive(false);
            Time.timeScale = 1;
            SaveGame();
        }
        else
        {
            Settings.SetActive(true);
            Time.timeScale = 0;
        }

        GetComponents<AudioSource>()[1].Play();
    }
}
