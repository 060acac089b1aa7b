/*
 * Holds configuration records in a dictionary keyed by each record's Key(), with lookup by key, a
 * cached list of all records, and a pass that lets every record run its own DeserializeMember
 * after loading. Records derive from ConfigDataBase, whose Key() subclasses override to give each
 * record its id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Config
{
    /// <summary>
    /// Configure文件的map类型基类
    /// 提供数据的增删改查 序列化与反序列化，
    /// 便于所有Configure文件的存储结构
    /// </summary>
    /// <typeparam name="T">Configure文件中的数据对象基类</typeparam>
    [System.Serializable]
    public abstract class ConfigBase<T> where T : ConfigDataBase
    {
        //Data字典  
        protected Dictionary<uint, T> m_Datas = new Dictionary<uint, T>();

        //list cache
        [NonSerialized] protected List<T> _list;

        protected ConfigBase()
        {
        }

        public void AddData(T Data)
        {
            // Data is already typed T, so this test fails only for null, which is ignored.
            if (!(Data is T))
                return;

            // A duplicate key keeps the first record and drops later ones without notice, so
            // records that leave Key() at its default 0 collapse to one.
            if (!m_Datas.ContainsKey(Data.Key()))
            {
                m_Datas.Add(Data.Key(), Data);
            }
        }

        //通过key获取数据
        public T GetData(uint key)
        {
            if (m_Datas.ContainsKey(key))
            {
                return m_Datas[key];
            }

            Debug.LogError(string.Format("can't find {0} data by key = {1}", ToString(), key));
            return null;
        }


        //返回List
        public List<T> GetDataList()
        {
            // The list is built once from the values present at the first call and then reused, so
            // records added afterwards are not in it.
            if (_list == null)
            {
                _list = new List<T>(m_Datas.Values);
            }

            return _list;
        }

        //子类型中数据的反序列化
        public void DeserializeDataMember()
        {
            foreach (var item in m_Datas.Values)
            {
                item.DeserializeMember();
            }
        }
    }

    /// <summary>
    /// Configure文件中的数据对象基类
    /// 用于标识数据类型
    /// </summary>
    [Serializable]
    public abstract class ConfigDataBase
    {
        protected ConfigDataBase()
        {
        }


        public virtual UInt32 Key()
        {
            return 0;
        }

        //默认为空方法
        public virtual void DeserializeMember()
        {
        }
    }
}
