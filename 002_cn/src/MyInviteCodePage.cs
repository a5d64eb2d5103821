/*
 * Shows the logged-in user's invite code in the Code child's text on Start.
 */
using UnityEngine;
using UnityEngine.UI;

using BestHTTP;

public class MyInviteCodePage : BasePage
{
    public override void Start()
    {
        this.transform.Find("Code").GetComponentInChildren<Text>().text = CoreConfig.GetOne().V.LoginInfo.invite;
    }
}
