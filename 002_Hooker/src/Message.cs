/*
 * Queues on-screen text messages in a static list, and only the front entry is ever counted down
 * or drawn. Add appends a message, or with forceDisplay puts it at the front. Update ticks the
 * front entry once per frame and drops it when its time runs out. Draw types that entry's text in
 * letter by letter, plays a blip on new letters and fades the text out near the end.
 */
using Talvitia;

using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Hooker {
    public class Message {
        /// <summary>
        /// Default length in frames, used whenever Add is given a duration of zero or less.
        /// </summary>
        public const int maxDuration = 135;
        
        public string message ="";
        public int duration;
        public int myMaxDuration;

        static List<Message> messages = new List<Message>();
        private Message(string message, int duration) {
            this.message = message;
            this.duration = duration;
            myMaxDuration = duration;
        }

        /// <summary>
        /// Letter count from the previous Draw, shared by every message, so the blip plays only
        /// when the count changes.
        /// </summary>
        static int lastlettercount = 0;

        public static void Clear() {
            messages.Clear();
        }

        public static void Add(string message, int duration = 0, bool forceDisplay = false) {
            if (duration <= 0) {
                duration = maxDuration;
            }
            if (forceDisplay) {
                if (messages.Count > 0) {
                    // Rewinds the interrupted message to its full time so it plays again from the
                    // start once the forced one is gone.
                    messages[0].duration = messages[0].myMaxDuration;
                }
                messages.Insert(0, new Message(message, duration));
            } else {
                messages.Add(new Message(message, duration));
            }
        }

        public static void Update() {
            if (messages.Count > 0) {
                messages[0].duration--;
                if (messages[0].duration <= 0) {
                    messages.RemoveAt(0);
                }
            }
        }

        public static void Draw() {
            if (messages.Count > 0) {
                Message m = messages[0];

                float fade = 1;
                // Reveals one letter per two frames. Text longer than half its time starts partly
                // revealed so that the last letter lands as the time runs out. With 135 frames and
                // 10 letters at duration 100, max(67-50, 10-50) is 17, which is capped to 10.
                int lettercount = Math.Min(m.message.Length, Math.Max(m.myMaxDuration/2 - m.duration/2,m.message.Length - m.duration/2));

                if (lettercount != lastlettercount && lettercount <= m.message.Length) {
                    // m.message[lettercount] is the next character still hidden, and the blip is
                    // skipped when that character is a space.
                    if (lettercount == m.message.Length || m.message[lettercount] != ' ') {
                        AGSound.PlaySoundSimple("Diaspeak");
                    }
                }

                // Over the last quarter of the time, fade drops linearly from 1 toward 0. At 135
                // frames, duration 16 gives 16/33.75, about 0.47.
                if (m.duration < (float)m.myMaxDuration / 4.0f) {
                    fade = (float)m.duration / ((float)m.myMaxDuration / 4.0f);
                }
                
                // Centres the text by the width of the whole message, not the shown part, so it
                // stays in place while typing out.
                Point p = new Point(AGTalvitia.talvitia.gameCamera.Width/2,AGTalvitia.talvitia.gameCamera.Height/4) - new Point((int)GamemanHooker.font.MeasureString(m.message).X/2,0);

                GamemanHooker.DrawTextGui(m.message.Substring(0, lettercount), p, fade);

                lastlettercount = lettercount;
            }
        }
    }
}
