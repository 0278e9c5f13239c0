using System;
using System.Collections.Generic;

//класс ведущий список алертов
public class AlertHost : UnityEngine.MonoBehaviour {
	public readonly Queue<AlertInfo> Alerts = new Queue<AlertInfo> ();
	public Action OnOK { get; set; }
	public Action OnClose { get; set; }
	public Action OnQuit { get; set; }
	
	// Awake, not the constructor: the engine may construct a component off the main thread or for
	// an instance it discards, and the delayed alerts must go to the host that draws them.
	void Awake () {
		while (DelayedAlerts.Count > 0) {
			Alerts.Enqueue (DelayedAlerts.Dequeue ());
		}
	}
	
	//обработчик интерфейса
	void OnGUI () {
		UnityEngine.GUI.depth = -100;
		if (Alerts.Count > 0) {
			AlertInfo info = Alerts.Peek ();
			if (info != null) {
				if (info.OnOK == null) {
					info.OnOK = OnOK;
				}
				
				if (info.OnClose == null) {
					info.OnClose = OnClose;
				}
				
				if (info.OnQuit == null) {
					info.OnQuit = OnQuit;
				}
				
				AlertView.Draw (this, info);
				
				if (UnityEngine.Event.current.type == UnityEngine.EventType.MouseDown) {
					UnityEngine.Event.current.Use ();
				}
			} else {
				Close ();
			}
		}
	}
	
	//создать алерт
	public void Create (AlertInfo info) {
		if (info == null) {
			return;
		}
		
		Alerts.Enqueue (info);
	}
	
	public static readonly Queue<AlertInfo> DelayedAlerts = new Queue<AlertInfo> ();
	
	public static void CreateDelayed (AlertInfo info) {
		if (info == null) {
			return;
		}
		
		DelayedAlerts.Enqueue (info);
	}
	
	//закрыть алерт
	public void Close () {
		if (Alerts.Count > 0) {
			Alerts.Dequeue ();
		}
	}
}
