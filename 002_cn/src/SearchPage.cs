/*
 * Search screen on its own canvas. On Awake it gives keyboard focus to the input field. Typing and
 * ending a search only log the keyword. Cancel, confirm and the Escape key all hide this canvas,
 * show the main one and make the system status and navigation bars visible again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;
using UnityEngine.EventSystems;

public class SearchPage : BasePage
{
	public Component m_MainCanvas;
	public Component m_SelfCanvas;

	public InputField m_SearchInput;

	public override void Awake()
	{
		base.Awake();
		// Selecting the input field through the current EventSystem puts focus there as soon as
		// the page is created.
		EventSystem.current.SetSelectedGameObject(m_SearchInput.gameObject, null);
	}

	public override void Update()
	{
		base.Update();

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			CancelClick();
		}
	}

	public void OnEndSearch(string keyword)
	{
		MixDebug.print(keyword);
	}

	public void OnValueChanged(string keyword)
	{
		MixDebug.print(keyword);
	}

	public void CancelClick()
	{
		m_SelfCanvas.gameObject.SetActive(false);
		m_MainCanvas.gameObject.SetActive(true);

		// Restores both system bars, which this screen leaves hidden when shown.
		ApplicationChrome.statusBarState = ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;
	}

	/// <summary>
	/// Does the same as CancelClick; the entered keyword is not read here.
	/// </summary>
	public void CanfirmClick()
	{
		m_SelfCanvas.gameObject.SetActive(false);
		m_MainCanvas.gameObject.SetActive(true);

		ApplicationChrome.statusBarState = ApplicationChrome.navigationBarState = ApplicationChrome.States.Visible;
	}
}
