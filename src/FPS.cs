/*
 * Counts frames over fixed half-second real-time periods to get the frame rate, and shows the
 * latest value as a label in the bottom-right corner. It also keeps the last 60 readings in a
 * static ring buffer, shared by all instances, so GetAverageFPS can average them.
 */
using System.Collections.Generic;
using UnityEngine;

public class FPS : MonoBehaviour {
	// Вычисляем FPS один раз за несколько кадров.
	const float MeasurePeriod = 0.5f;
	
	// Аккумулятор, интервал и текущий FPS.
	float Accumulator, NextPeriod, currentFPS;

	static List <int> log = new List<int>();
	static int logOffset = 0;
	static int logLimit = 60;
	
	public bool show = true;
	
	string display = "{0} FPS";
	
	void Start() {
		NextPeriod = Time.realtimeSinceStartup + MeasurePeriod;
	}
	
	void Update() {
		Accumulator++;
		
		if (Time.realtimeSinceStartup > NextPeriod) {
			// Example: 31 frames counted in a 0.5 s period give 62 FPS.
			currentFPS = Accumulator / MeasurePeriod;
			Accumulator = 0f;
			// Adding the period to the old deadline, rather than restarting from now, keeps later
			// periods on a fixed half-second grid.
			NextPeriod += MeasurePeriod;
			
			PushLog((int)currentFPS);
		}
	}
	
	void OnGUI () {
		if (!show) return;
		GUI.Label(
			new Rect(Screen.width-60, Screen.height-25, 60, 25),
			string.Format(display,Mathf.Round(currentFPS))
		);
	}
	
	/// <summary>
	/// Until the buffer holds logLimit entries, values are appended. After that, logOffset points
	/// at the oldest slot, which is overwritten, and the offset then wraps modulo logLimit.
	/// </summary>
	static void PushLog(int fps) {
		if (log.Count < logLimit) {
			log.Add(fps);
		} else {
			log[logOffset] = fps;
			logOffset++;
			logOffset %= logLimit;
		}
	}
	
	public static int GetAverageFPS() {
		if (log.Count > 0) {
			int sum = 0;
			foreach(int fps in log) {
				sum += fps;
			}
			return sum/log.Count;
		} else {
			return 0;
		}
	}
}
