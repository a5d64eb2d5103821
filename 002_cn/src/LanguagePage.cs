/*
 * Language picker: each button under Lang stands for the language whose enum value equals its
 * position, and the selected one shows the active colour and its Check mark. Start marks the
 * stored language and wires the buttons. A change saves the index, switches the active language
 * and requests the language packages again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class LanguagePage : BasePage
{
	private Button m_LastLang = null;
	private List<Button> m_LangList = new List<Button>();

	public LanguagePage() {}
	
	public override void Start()
	{
		int idx = 0;

		foreach (Button btn in transform.Find("Lang").GetComponentsInChildren<Button>()) {
			// Buttons are matched to languages by enum order, so their order under Lang must
			// follow MultiLang.LangType.
			if ((int)CoreConfig.GetOne().GetLang() == idx) {
				m_LastLang = btn;
				btn.GetComponentInChildren<Text>().color = MixUIManager.GetOne().ActiveColor;
				btn.transform.Find("Check").gameObject.SetActive(true);
			} else {
				btn.GetComponentInChildren<Text>().color = Color.HSVToRGB(0,0,0.29f);
				btn.transform.Find("Check").gameObject.SetActive(false);
			}
			m_LangList.Add(btn);
			idx++;
			Button tmp = btn;
			btn.onClick.AddListener(delegate {
				OnLangChange(tmp);
			});
		}
	}
	
	public override void Update()
	{
	}
	
	public override void OnEnable() 
	{
		transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("language/language");
	}

	private void OnLangChange(Button target)
	{
		if (target != m_LastLang) {
			m_LastLang.GetComponentInChildren<Text>().color = Color.HSVToRGB(0,0,0.29f);
			m_LastLang.transform.Find("Check").gameObject.SetActive(false);
			target.GetComponentInChildren<Text>().color = MixUIManager.GetOne().ActiveColor;
			target.transform.Find("Check").gameObject.SetActive(true);
			m_LastLang = target;

			CoreConfig.GetOne().SetLang((MultiLang.LangType)m_LangList.IndexOf(target));

            // The active language is chosen by the button's label: exactly "English" selects
            // ENGLISH, and any other label selects CHINESE.
            if (target.GetComponentInChildren<Text>().text.Equals("English"))
            {
                MultiLang.setLanguage(MultiLang.LangType.ENGLISH);
            }
            else
            {
                MultiLang.setLanguage(MultiLang.LangType.CHINESE);
            }

            // Each stored language package is requested again for the new language, and then the
            // title is relabelled.
            foreach (var item in CoreConfig.GetOne().V.m_LangPackages)
            {
                MultiLang.requestWebLangInfo(item, CoreConfig.GetOne().V.Coroutine_Event);
            }
            transform.Find("NavigationBar/Title").GetComponent<Text>().text = MultiLang.text("language/language");
        }
    }

	public void SaveClick()
	{
	}

}
