/*
 * Shows managed memory use as a debug console page. Start registers one instance titled "Memory".
 * Each Draw call adds unscaled frame time and takes a new sample once more than a second has built
 * up. It keeps a rolling Log of samples and redraws a text summary plus a bar graph scaled to the
 * largest sample.
 */
using System;
using System.Collections.Generic;
using Forge;
using UnityEngine;
using Time = UnityEngine.Time;

namespace GeoEngine
{
    public class MemoryPage : DebugConsolePage
    {
        public float time;
        public long currentMemory;
        public List<long> Log = new List<long>();

        public const double MB = 1.0 / 1024.0 / 1024.0;
        public const int MaxLogLength = 120;

        public static void Start()
        {
            DebugConsole.AddPage(new MemoryPage
            {
                Title = "Memory"
            });
        }

        public override void Draw(Forge.Window win)
        {
            time += Time.unscaledDeltaTime;

            if (time > 1)
            {
                // Passing true makes GetTotalMemory wait for a garbage collection first, so each
                // sample can stall the frame.
                currentMemory = GC.GetTotalMemory(true);

                Log.Add(currentMemory);

                // With MaxLogLength at 120, the log is trimmed once it exceeds 100 entries by
                // dropping the oldest, so at most 100 bars fill 100/120 of the width.
                if (Log.Count > MaxLogLength - 20)
                {
                    Log.RemoveAt(0);
                }

                time = 0;
            }

            long min = long.MaxValue;
            long max = long.MinValue;

            foreach (var mem in Log)
            {
                if (mem < min) min = mem;
                if (mem > max) max = mem;
            }

            var diff = max - min;

            float each = win.Width / (float) MaxLogLength;
            float gHeight = 140;

            GUI.Label(win.Rect(0, 0, win.Width, win.Height),
                $"Total memory allocated: {Math.Round(currentMemory * MB, 2)} MB\n" +
                $"(min: {Math.Round(min * MB, 2)} MB; max: {Math.Round(max * MB, 2)} MB)\n");

            int n = 0;
            foreach (var mem in Log)
            {
                // Bars are relative to the largest sample: with max at 200 MB, a 100 MB sample
                // gives v = 0.5 and a height of 71. When all samples are equal, v is 0 and each
                // bar is 1 unit tall. Bar bottoms line up at 50 + gHeight.
                double v = diff != 0 ? (double) mem / max : 0;
                float height = ((float) (gHeight * v)) + 1;
                
                FGUI.DrawColor(win.Rect(n * each, 50 + (gHeight - height), each - 1, height), Color.white);
                n ++;
            }
        }
    }
}
