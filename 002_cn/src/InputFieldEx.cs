/*
 * Hides the status bar while an input field has focus and shows it again half a second after
 * editing ends. Focusing any field cancels every field's pending restore, so moving between fields
 * keeps the bar hidden. AddEventTriggerListener registers a callback for one event type on an
 * EventTrigger.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InputFieldEx : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
		
	}

    public static void AddEventTriggerListener(EventTrigger trigger, EventTriggerType eventType, System.Action<BaseEventData> callback) {
        EventTrigger.Entry entry = new EventTrigger.Entry();
        entry.eventID = eventType;
        entry.callback = new EventTrigger.TriggerEvent();
        entry.callback.AddListener(callback.Invoke);
        trigger.triggers.Add(entry);
    }


	public void OnFocus(BaseEventData eventData){
        MixDebug.print("focus");
        foreach (InputFieldEx field in FindObjectsOfType<InputFieldEx>())
            field.CancelInvoke("AsyncRevert");
        ApplicationChrome.statusBarState = ApplicationChrome.States.Hidden;

    }

	public void OnEnd(){
        MixDebug.print("End");
        // The delay leaves a window in which OnFocus on another field can cancel the restore.
        Invoke("AsyncRevert",0.5f);
	}

    public void AsyncRevert(){
        
        ApplicationChrome.statusBarState = ApplicationChrome.States.Visible;
    }
}
