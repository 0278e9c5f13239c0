/*
 * Keeps named stopwatches in a static dictionary for profiling. Start creates or resumes a timer,
 * Pause stops it but keeps its elapsed time, and Dump logs it. Stop logs the timer and then
 * removes it, so the next Start begins from zero. Pause, Dump and Stop ignore names that were
 * never started.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;


public class TimeMachine
{
    public static Dictionary<string, Stopwatch> Timers = new Dictionary<string, Stopwatch>();

    public static void Start(string name)
    {
        if (!Timers.ContainsKey(name))
        {
            Timers.Add(name, Stopwatch.StartNew());
        } else {
            Timers[name].Start();
        }
    }

    public static void Pause(string name)
    {
        if (Timers.ContainsKey(name))
        {  
            Timers[name].Stop();
        }
    }

    public static void Dump(string name)
    {
        if (Timers.ContainsKey(name))
        {  
            var sw = Timers[name];
            // Converts ticks to microseconds using Stopwatch.Frequency, multiplying before the
            // integer division so the fraction is not lost.
            long us = sw.ElapsedTicks * 1000000 / Stopwatch.Frequency;
            Debug.Log(string.Format("{0}: {1} μs | {2} ms", name, us, sw.ElapsedMilliseconds));
        }
    }

    public static void Stop(string name)
    {
        if (Timers.ContainsKey(name))
        {
            Dump(name);
            Timers.Remove(name);
        }
    }
}
