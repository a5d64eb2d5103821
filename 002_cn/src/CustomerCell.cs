/*
 * Renders one customer as a row in a table view and routes taps on it. InitCell copies a
 * CustomerInfo into the row's Profile texts and icon and rewires the button. A tap then either
 * opens that customer's favorites page or reports the customer's m_Ctime to the enclosing
 * SingCustomers page and closes the page.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;
using UnityEngine.Events;

public class CustomerCell : TableViewCell
{
	public CustomerInfo m_Data;

	public Sprite m_Man;
	public Sprite m_Woman;

	public bool m_Editable;

	/// <summary>
	/// Fills the row from data and keeps a reference for OnClick. An m_Sex of 0 picks m_Man and any
	/// other value picks m_Woman. The arrow shows only when this cell's m_Editable is set.
	/// </summary>
	public void InitCell(CustomerInfo data)
	{
		m_Data = data;

        transform.Find("Profile/Name").GetComponent<Text>().text = data.m_Name;
        transform.Find("Profile/Desc").GetComponent<Text>().text = data.m_Desc;
        transform.Find("Profile/Phone").GetComponent<Text>().text = data.m_Phone;

		if (data.m_Sex == 0)
		{
        	transform.Find("Profile/ThumbIcon").GetComponent<Image>().sprite = m_Man;
		}
		else
		{
        	transform.Find("Profile/ThumbIcon").GetComponent<Image>().sprite = m_Woman;
		}

		transform.Find("Profile/Arrow").gameObject.SetActive(m_Editable);
		// Listeners are cleared first so that a reused cell, initialized again, fires OnClick once
		// rather than once per InitCell call.
		transform.Find("Profile").GetComponent<Button>().onClick.RemoveAllListeners();
		transform.Find("Profile").GetComponent<Button>().onClick.AddListener(OnClick);
	}

	private void OnClick()
	{
		SingCustomers customerMgr = MixUIManager.GetOne().NewPage(MixPageTag.CustomerManager) as SingCustomers;
		// The customer-manager page's own m_Editable decides the path, not this cell's flag. When
		// editable, the customer is handed to the favorites page; otherwise the parent page
		// receives m_Ctime and the current page is popped.
		if (customerMgr.m_Editable)
		{
			SingFavorites detailPage = MixUIManager.GetOne().NewPage(MixPageTag.MyFavoritesListPage) as SingFavorites;
			detailPage.m_Customer = m_Data;
			MixUIManager.GetOne().PushPage(detailPage);
		}
		else
		{
			GetComponentInParent<SingCustomers>().OnAddCart(m_Data.m_Ctime);
			MixUIManager.GetOne().PopPage();
		}
	}
}
