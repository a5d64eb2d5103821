/*
 * Plain data record for one customer: a key string, a name, a sex code, a phone number and a
 * description.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Tacticsoft;
using LitJson;

public class CustomerInfo
{
	public string m_Ctime;
	public string m_Name;
	public int m_Sex;
	public string m_Phone;
	public string m_Desc;

	/// <summary>
	/// Leaves every field at its default: null strings and a sex code of 0.
	/// </summary>
	public CustomerInfo()
	{
		
	}

	public CustomerInfo(string ctime, string name, int sex, string phone, string desc)
	{
		m_Ctime = ctime;
		m_Name = name;
		m_Sex = sex;
		m_Phone = phone;
		m_Desc = desc;
	}
}
