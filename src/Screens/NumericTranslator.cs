/*
 * A piecewise-linear lookup table: AddVal appends key/value pairs, and GetVal interpolates between
 * neighbouring keys. Keys must be added in ascending order, and at least one pair must exist
 * before GetVal is called.
 */
using System.Collections.Generic;

namespace Screens
{
    public class NumericTranslator
    {
        List<float> m_translatedNums;
        List<float> m_inputNumbers;

        public NumericTranslator()
        {
            m_inputNumbers = new List<float>();
            m_translatedNums = new List<float>();
        }

        public void AddVal(float key, float val)
        {
            m_inputNumbers.Add(key);
            m_translatedNums.Add(val);
        }

        /// <summary>
        /// Finds the first key above input and blends its value with the previous one's value. With
        /// the table (10→2200, 80→650), input 45 gives percDif 35/70 = 0.5 and returns 1425. Inputs
        /// below the first key extrapolate along the first segment, and inputs at or past the last
        /// key return the last value.
        /// </summary>
        public float GetVal(float input)
        {
            for (int i = 1; i < m_translatedNums.Count; ++i)
            {
                if (m_inputNumbers[i] > input)
                {
                    float keyDif = m_inputNumbers[i] - m_inputNumbers[i - 1];
                    float thisBasedOnPrevDif = (input - m_inputNumbers[i - 1]);
                    float percDif = thisBasedOnPrevDif / keyDif;
                    return m_translatedNums[i - 1] * (1 - percDif) + m_translatedNums[i] * percDif;
                }
            }
            return m_translatedNums[m_translatedNums.Count - 1];
        }
    }
}
