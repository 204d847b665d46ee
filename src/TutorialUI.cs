/*
 * Steps through a tutorial read from the tutorialText resource, one step per line. Init splits
 * each line into a localisation tag, the name of a button to highlight and a button tag, looks up
 * the localised text and records the indexes of marker steps. m_TutorialNumber is the shared
 * cursor into these parallel arrays: the getters read the current step, and MoveToNext, GoToNext
 * and the GoTo methods move it. Init must run before any getter, and SetSpiderName must run before
 * text containing {N} is built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialUI : SingletonMonoBehaviour<TutorialUI>
{
    private string[] m_TutorialTags;
	private string[] m_TutorialText;
	private string[] m_ButtonNames;
	private string[] m_ButtonTags;
    private int m_TutorialNumber;
    /// <summary>
    /// Marker indexes filled in by Init; each stays 0 when no button tag contains its marker word.
    /// </summary>
    private int m_EndOfMainTutorial;
    private int m_StartOfARTutorial;

    public int m_secondSpiderStart { get; private set; }

    [SerializeField]
    private List<GameObject> m_TutorialButtons;

    private string m_SpiderName;

	public void Init()
    {
        TextAsset textFile = Resources.Load<TextAsset>("tutorialText");
        // Every line must contain a '[' and then "[0]", "[1]" and "[2]" in that order, or IndexOf
        // returns -1 and a Remove call below throws. For "step_a [0]Disc[1]tag_a[2]" the tag
        // becomes "step_a", the button name "Disc" and the button tag "tag_a"; the +3 skips past
        // the marker itself.
        m_TutorialTags = textFile.text.Split('\n');
        m_ButtonNames = (string[])m_TutorialTags.Clone();
        m_ButtonTags = (string[])m_TutorialTags.Clone();
        m_TutorialText = new string[m_TutorialTags.Length];
        for (int i = 0; i < m_TutorialText.Length; i++)
        {
            m_TutorialTags[i] = m_TutorialTags[i].Remove(m_TutorialTags[i].IndexOf('['));
        	m_TutorialTags[i] = m_TutorialTags[i].Trim();
            m_TutorialText[i] = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(m_TutorialTags[i]);
        }

        for(int i = 0; i < m_ButtonNames.Length; i++)
        {
            m_ButtonNames[i] = m_ButtonNames[i].Remove(0, m_ButtonNames[i].IndexOf("[0]")+3);
            m_ButtonNames[i] = m_ButtonNames[i].Remove(m_ButtonNames[i].IndexOf("[1]"));
        }

        for (int i = 0; i < m_ButtonTags.Length; i++)
        {
            m_ButtonTags[i] = m_ButtonTags[i].Remove(0, m_ButtonTags[i].IndexOf("[1]")+3);
            m_ButtonTags[i] = m_ButtonTags[i].Remove(m_ButtonTags[i].IndexOf("[2]"));

            // The check uses Contains rather than equality, so the marker word may sit inside a
            // longer tag. When several lines match, the last one wins.
            if(m_ButtonTags[i].Contains("secondSpiderStart"))
            {
                m_secondSpiderStart = i;
            }

            if(m_ButtonTags[i].Contains("endMainTutorial"))
            {
                m_EndOfMainTutorial = i;
            }

            if(m_ButtonTags[i].Contains("startOfAR"))
            {
                m_StartOfARTutorial = i;
            }
        }

        SetButtonList();
		m_TutorialNumber = 0;
	}

    public int GetTutorialNumber()
    {
        return m_TutorialNumber;
    }

    public void SetSpiderName()
    {
        m_SpiderName = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_SpiderNickname;
    }

	public void SetButtonList()
    {
        // FindGameObjectsWithTag returns only active objects, so buttons activated later are
        // missing from the list until this is called again.
        m_TutorialButtons.Clear();
        GameObject[] o = GameObject.FindGameObjectsWithTag("TutButton");
        foreach (GameObject game in o)
        {
            m_TutorialButtons.Add(game);
        }

    }

    // Get the corrent Button the Tutorial Tag more edits added to allow for that two buttons are dupladcated on.
    public GameObject GetButton()
    {
        // An empty button name means the step highlights nothing, and null is returned.
        if(m_ButtonNames[m_TutorialNumber] != "")
        {
            foreach(GameObject go in m_TutorialButtons)
            {

                if (go.name == m_ButtonNames[m_TutorialNumber])
                {
                    // Several buttons are named Disc under different parents. The popup's
                    // duplicate name passes the previous name to DestroyButton and selects the
                    // next Disc in the order Habitat, Origin, Description, Size, Temperament. For
                    // example, "Origin" calls DestroyButton("Origin") and returns the Disc whose
                    // parent is Description.
                    if (go.name == "Disc")
                    {
                        switch (UI.Instance.TutorialPopup.GetDuplicateButtonName())
                        {
                            case null:
                                if (go.transform.parent.name == "Habitat")
                                {
                                    return go;
                                }
                                else
                                {
                                    continue;
                                }

                            case "Habitat":
                                // DestroyButton runs for every Disc visited in this case, so it
                                // can be called more than once before the match is found.
                                UI.Instance.TutorialPopup.DestroyButton("Habitat");
                                if (go.transform.parent.name == "Origin")
                                {
                                    return go;
                                }
                                else
                                {
                                    continue;
                                }

                            case "Origin":
                                UI.Instance.TutorialPopup.DestroyButton("Origin");
                                if (go.transform.parent.name == "Description")
                                {
                                    return go;
                                }
                                else
                                {
                                    continue;
                                }
                                

                            case "Description":
                                UI.Instance.TutorialPopup.DestroyButton("Description");
                                if (go.transform.parent.name == "Size")
                                {
                                    return go;
                                }
                                else
                                {
                                    continue;
                                }
                                
                            case "Size":
                                UI.Instance.TutorialPopup.DestroyButton("Size");
                                if (go.transform.parent.name == "Temperament")
                                {
                                    return go;
                                }
                                else
                                {
                                    continue;
                                }
                                

                            // Temperament ends the chain: break leaves only the switch, the loop
                            // continues past every Disc, and the method returns null.
                            case "Temperament":
                                break;

                            default:
                                return go;
                        }
                    }
                    else
                    {
                        return go;
                    }
                }
            }
        }
        return null;
    }

    public string GetTutorialTag()
    {
        return m_TutorialTags[m_TutorialNumber];
    }

    public string GetButtonTags()
    {
        return m_ButtonTags[m_TutorialNumber];
    }

	public string GetTutorialPopupText()
    {
        // Placeholders are filled on each call. {N} becomes the spider name wrapped in [b] tags,
        // and {T2}, {H1} and {H2} are replaced only when {T1} is also present.
        string s = m_TutorialText[m_TutorialNumber];

        if (s.Contains("{N}"))
        {
            s = s.Replace("{N}", "[b]" + m_SpiderName + "[/b]");
        }

        if(s.Contains("{T1}"))
        {
            s = s.Replace("{T1}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[0].ToString());
            s = s.Replace("{T2}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.temperatureRange[1].ToString());
            s = s.Replace("{H1}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[0].ToString());
            s = s.Replace("{H2}", SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfo.humidityRange[1].ToString());
        }
        return s;
    }

    public void MoveToNext()
    {
        // Below the end index the cursor advances by one. At the end index the setting is saved
        // and special spiders are unlocked, and each further call repeats this because the cursor
        // stays put. Past the end index the cursor advances until the last line. For example, with
        // the end at 10: 9 goes to 10, 10 stays at 10, and 11 goes to 12.
        if (m_TutorialNumber < m_EndOfMainTutorial)
            m_TutorialNumber++;

        if (m_TutorialNumber == m_EndOfMainTutorial)
        {
            SingletonMonoBehaviour<User>.Instance.SetSettingCloud("ConditionTutorialComplete", false);
            SingletonMonoBehaviour<SpiderDataController>.Instance.UnlockSpecialSpiders();
        }
        

        if (m_TutorialNumber > m_EndOfMainTutorial && m_TutorialNumber < m_TutorialTags.Length - 1)
            m_TutorialNumber++;
    }

    /// <summary>
    /// Increments with no checks and no end-of-tutorial actions. The getters index the arrays
    /// directly, so the cursor must stay below the line count.
    /// </summary>
    public void GoToNext()
    {
        m_TutorialNumber++;
    }

    public void GoToSecondSpiderTutorial()
    {
        m_TutorialNumber = m_secondSpiderStart;
    }

    public void GoToConditionsTutorial()
    {
        m_TutorialNumber = m_EndOfMainTutorial + 1;
    }

    public void GoToARTutorial()
    {
        m_TutorialNumber = m_StartOfARTutorial;
    }

    public void EndTutorial()
    {
        // Parks the cursor one step before the end line, then starts the popup's SkipToNext
        // coroutine on this component.
        m_TutorialNumber = m_EndOfMainTutorial - 1;

        StartCoroutine(UI.Instance.TutorialPopup.SkipToNext(false));
    }
}
