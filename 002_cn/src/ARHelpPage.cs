/*
 * An empty page deriving from BasePage; its constructor, Start and Update contain no code.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// ARHelp页面
/// </summary>
public class ARHelpPage : BasePage {
    public ARHelpPage()
    {

    }

    public override void Start()
    {  

    }

    public override void Update()
    {
        
    }
}
