/*
 * Splits a subtitle string into text and pause parts. Markers of the form [interval=N], matched
 * case-insensitively, become pauses of N seconds, and everything else is text. Neighbouring parts
 * of one kind merge, so "A[interval=1][interval=0.5]B" gives A, a 1.5 s pause, then B. A marker
 * whose value does not parse stays in the text literally, and an opening marker without ] turns
 * the rest into text.
 */
using UnityEngine;
using System.Collections.Generic;

using TIDText = GameBase.EngineImport.TIDText;

namespace Components.NPC
{
    /// <summary>
    /// 播放字幕内容。文本、间隔
    /// </summary>
    public struct TSubtitle
    {
        /// <summary>
        /// text is shown only when isText is true; intervalSec matters only for pauses.
        /// </summary>
        public string text;
        public float intervalSec;
        public bool isText;

        public void reset()
        {
            text = string.Empty;
            intervalSec = 0.0f;
            // A reset part is an empty text part, which is also what getPart hands out on a miss.
            isText = true;
        }
    }

    public class SubtitleList
    {
        private const string INTERVAL_START = "[interval=";
        private const string INTERVAL_END = "]";

        private List<TSubtitle> m_List = new List<TSubtitle>();

        /// <summary>
        /// Merges into the last part when it is the same kind, else appends. The struct is copied
        /// out of the list, so the write-back is what stores the change.
        /// </summary>
        private void addPart(bool isText, float interval, string text)
        {
            bool newValue = true;

            if (m_List.Count > 0)
            {
                TSubtitle last = m_List[m_List.Count - 1];
                if (last.isText == isText)
                {
                    if (isText)
                    {
                        last.text += text;
                    }
                    else
                    {
                        last.intervalSec += interval;
                    }

                    m_List[m_List.Count - 1] = last;
                    newValue = false;
                }
            }

            if (newValue)
            {
                TSubtitle task = new TSubtitle();
                task.reset();
                task.isText = isText;

                if (isText)
                {
                    task.text += text;
                }
                else
                {
                    task.intervalSec += interval;
                }

                m_List.Add(task);
            }
        }


        /// <summary>
        /// Reads the value between = and ]. For "Hi[interval=2]" the marker starts at 2, the value
        /// at 12 and ] is at 13, so the length is 1 and the value is "2". On success it flushes the
        /// text before the marker, adds a pause and moves startIndex past ]. An empty or
        /// non-numeric value, parsed with the invariant culture, returns false and changes nothing.
        /// </summary>
        private bool addIntervalPart(string fullText, ref int startIndex, int intervalStart, int intervalEnd)
        {
            int intervalValueStart = intervalStart + INTERVAL_START.Length;
            int leng = intervalEnd - 1 - intervalValueStart + 1;
            if (leng > 0)
            {
                string valueText = fullText.Substring(intervalValueStart, leng);
                float interval;
                if (float.TryParse(valueText, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out interval))
                {
                    addTextPart(fullText, ref startIndex, intervalStart - 1);
                    addPart(false, interval, string.Empty);
                    startIndex = intervalEnd + INTERVAL_END.Length;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// endIndex is inclusive. When the span is empty, as for a marker at the very start,
        /// nothing is added and startIndex stays.
        /// </summary>
        private void addTextPart(string fullText, ref int startIndex, int endIndex)
        {
            if (startIndex <= endIndex)
            {
                string text = fullText.Substring(startIndex, endIndex - startIndex + 1);
                addPart(true, 0.0f, text);
                startIndex = endIndex + 1;
            }
        }

        public void parse(string fullText)
        {
            clear();

            if (!string.IsNullOrEmpty(fullText))
            {
                int startIndex = 0;

                while (startIndex < fullText.Length)
                {
                    int intervalStart = fullText.IndexOf(INTERVAL_START, startIndex, System.StringComparison.OrdinalIgnoreCase);
                    if (intervalStart >= 0)
                    {
                        // Every branch moves startIndex forward, which guarantees the loop ends.
                        int intervalEnd = fullText.IndexOf(INTERVAL_END, intervalStart + 1, System.StringComparison.OrdinalIgnoreCase);
                        if (intervalEnd >= 0)
                        {
                            if (!addIntervalPart(fullText, ref startIndex, intervalStart, intervalEnd))
                            {
                                addTextPart(fullText, ref startIndex, intervalEnd + INTERVAL_END.Length - 1);
                            }
                        }
                        else
                        {
                            addTextPart(fullText, ref startIndex, fullText.Length - 1);
                        }
                    }
                    else
                    {
                        addTextPart(fullText, ref startIndex, fullText.Length - 1);
                    }
                }
            }
        }

        public void addPart(TSubtitle part)
        {
            m_List.Add(part);
        }

        public void clear()
        {
            m_List.Clear();
        }

        public int partCount
        {
            get { return m_List.Count; }
        }

        /// <summary>
        /// Returns false for out-of-range indices, including -1, and then gives a reset text part.
        /// </summary>
        public bool getPart(int index, out TSubtitle part)
        {
            part = new TSubtitle();
            part.reset();

            if (index >= 0 && index < m_List.Count)
            {
                part = m_List[index];
                return true;
            }

            return false;
        }
    }
}
