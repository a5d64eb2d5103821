/*
 * Onboarding pager: the children of Pages are rotated to step through the slides, and m_IntroIdx
 * counts how far the user has gone. Finishing or skipping hides this page and asks the UI manager
 * to show the main page.
 */
using UnityEngine;
using UnityEngine.UI;

public class IntroducePage : BasePage
{
	GameObject m_Introduces = null;
	int m_IntroIdx = 0;

	public IntroducePage() {}

	public override void Awake()
	{
		m_Introduces = transform.Find("Pages").gameObject;

		transform.Find("Pages/Page2/Title").GetComponent<Text>().text = MultiLang.text("welcome/augmented-reality");
		transform.Find("Pages/Page2/Detail").GetComponent<Text>().text = MultiLang.text("welcome/onboarding-ar-desc");
		transform.Find("Pages/Page1/Title").GetComponent<Text>().text = MultiLang.text("welcome/virtual-reality");
		transform.Find("Pages/Page1/Detail").GetComponent<Text>().text = MultiLang.text("welcome/onboarding-vr-desc");

		transform.Find("Prev/Text").GetComponent<Text>().text = MultiLang.text("welcome/prev");
		transform.Find("Next/Text").GetComponent<Text>().text = MultiLang.text("welcome/next");
		transform.Find("Skip/Text").GetComponent<Text>().text = MultiLang.text("welcome/skip");
	}
	
	public override void Update()
	{
	}

	public override void OnEnable()
	{
	}

	public void NextClick() {
		// Next moves the first page to the end and counts up. With two pages, one click gives
		// index 1; the second click reaches 2, which equals the child count and ends the
		// introduction.
		if((++m_IntroIdx) < m_Introduces.transform.childCount) {
			m_Introduces.transform.GetChild(0).SetAsLastSibling();
		} else {
			MixUIManager.GetOne().PopPage();
			MixUIManager.GetOne().ShowMainPage(MixPageTag.IntroducePage);
		}
	}

	public void PrevClick() {
		// Prev undoes one Next by moving the last page back to the front, and it stops at index 0.
		if((m_IntroIdx - 1) >= 0) {
			m_Introduces.transform.GetChild(m_Introduces.transform.childCount-1).SetAsFirstSibling();
			--m_IntroIdx;
		}
	}

	public override void OnBackClick() { SkipClick(); }

	public void SkipClick() {
		MixUIManager.GetOne().PopPage();
		MixUIManager.GetOne().ShowMainPage(MixPageTag.IntroducePage);
	}
}
