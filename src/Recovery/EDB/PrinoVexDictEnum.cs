/*
 * Presents an array of dictionaries as one non-generic enumeration of key/value pairs, walking
 * them in array order with the live inner enumerator in m_IEnum and its slot in m_iCurrentdict.
 * Clear and Remove act on the same dictionaries, and Clear also empties an optional array of lists
 * matched to them by index. Each public method catches its own exceptions and logs them at Debug,
 * so failures show only as a false result or unchanged state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace PrinoVex.Recovery.Edb
{
    using log4net;
    class PrinoVexDictEnum<TKey, TValue> : IEnumerator
    {
        /// <summary>
        /// Boxed by Current; it keeps its last value after MoveNext returns false and is the
        /// default pair before the first successful move.
        /// </summary>
        private KeyValuePair<TKey, TValue> m_CurrentElement;
        internal IEnumerator<KeyValuePair<TKey, TValue>> m_IEnum;
        internal Dictionary<TKey, TValue>[] m_DictArrList;
        internal int m_iCurrentdict;
        internal ArrayList[] m_arlArrayList=null;
        private static readonly ILog m_objLogFile = LogManager.GetLogger("PrinoVexDictEnum");
        public PrinoVexDictEnum(Dictionary<TKey, TValue>[] p_dictArray)
        {
            m_IEnum = null;
            m_DictArrList = p_dictArray;
            m_iCurrentdict = 0;
        }
        /// <summary>
        /// p_arlLocalkeys is matched to p_dictArray by index and is touched only by Clear.
        /// </summary>
        public PrinoVexDictEnum(Dictionary<TKey, TValue>[] p_dictArray, ArrayList[] p_arlLocalkeys)
        {
            m_IEnum = null;
            m_DictArrList = p_dictArray;
            m_iCurrentdict = 0;
            m_arlArrayList = p_arlLocalkeys;
        }
        public object Current
        {
            get
            {
                return m_CurrentElement;
            }
        }
        public bool MoveNext()
        {
            bool retValue = false;
            try
            {
                // The inner enumerator is made on first use, so a new instance starts at slot 0;
                // with an empty array m_IEnum stays null and the exception that follows is caught,
                // giving false.
                if (m_IEnum == null && m_DictArrList.Length > 0)
                {
                    m_IEnum = m_DictArrList[m_iCurrentdict].GetEnumerator();
                }
                retValue = m_IEnum.MoveNext();
                // Once the last slot is used up the loop is skipped, and each later call returns
                // false.
                if (retValue == false)
                {
                    // Steps forward past empty dictionaries until one yields an item, so with
                    // counts 2, 0, 3 all five items are returned.
                    while (retValue == false && (m_DictArrList.Length - m_iCurrentdict) > 1)
                    {
                        m_iCurrentdict++;
                        // A null slot yields nothing; the index moves past it.
                        if (m_DictArrList[m_iCurrentdict] != null)
                        {
                            m_IEnum = m_DictArrList[m_iCurrentdict].GetEnumerator();
                            retValue = m_IEnum.MoveNext();
                        }
                    }
                }
                if (retValue == true)
                {
                    m_CurrentElement = m_IEnum.Current;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
            return retValue;
        }
        /// <summary>
        /// Sets the enumerator and m_iCurrentdict back to the first dictionary.
        /// </summary>
        public void Reset()
        {
            try
            {
                m_iCurrentdict = 0;
                for (int i = 0; i < m_DictArrList.Length; i++)
                {
                    if (m_DictArrList[i] == null)
                        break;
                    if ((m_DictArrList[i].Count > 0) && (m_DictArrList[i] != null))
                    {
                        m_IEnum = m_DictArrList[i].GetEnumerator();
                        m_IEnum.Reset();
                    }
                }
                // The loop above leaves m_IEnum on a later dictionary, so slot 0 gets a new
                // enumerator here and the next MoveNext yields its first pair.
                if ((m_DictArrList.Length > 0) && (m_DictArrList[0] != null))
                {
                    m_IEnum = m_DictArrList[0].GetEnumerator();
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
        }
        /// <summary>
        /// Empties every dictionary up to the first null slot, together with the matching companion
        /// list when there is a companion array.
        /// </summary>
        public void Clear()
        {
            try
            {
                int i;
                for (i = 0; i < m_DictArrList.Length; i++)
                {
                    if (m_DictArrList[i] == null)
                        break;
                    m_DictArrList[i].Clear();
                    // The companion array needs an entry for each dictionary up to the first null
                    // slot; a shorter array or a null entry throws, which is logged and stops the
                    // clearing there.
                    if (m_arlArrayList != null)
                        m_arlArrayList[i].Clear();
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
            }
        }
        /// <summary>
        /// Searches slots in order up to the first null one and removes the key from the first
        /// dictionary holding it, so the same key in a later dictionary stays; companion lists are
        /// not touched.
        /// </summary>
        public bool Remove(TKey key)
        {
            bool retValue = false;
            try
            {
                int i;
                for (i = 0; i < m_DictArrList.Length; i++)
                {
                    if (m_DictArrList[i] == null)
                        break;
                    retValue = m_DictArrList[i].Remove(key);
                    if (retValue == true)
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.Debug(ex.Message);
                m_objLogFile.Debug(ex.StackTrace);
                return false;
            }
            return retValue;
        }
    }
}
