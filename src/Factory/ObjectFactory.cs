/*
 * Creates objects of a shared base type by delegating to the CreatorBase registered under each
 * key. Regist must come before Create for a key, and a duplicate or unknown key raises
 * FactoryException.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MelmeRa.Factory
{
    public class Factory<ID, Base> where Base : class
    {
        private Dictionary<ID, CreatorBase<Base>> m_objMap;

        public Factory()
        {
            m_objMap = new Dictionary<ID, CreatorBase<Base>>();
        }

        public void Regist(ID id, CreatorBase<Base> obj)
        {
            if (m_objMap.ContainsKey(id))
            {
                throw new FactoryException();
            }
            m_objMap.Add(id, obj);
        }

        public Base Create(ID id)
        {
            if (!m_objMap.ContainsKey(id))
            {
                throw new FactoryException();
            }
            // Each call asks the registered creator for a new product and returns it as is.
            return m_objMap[id].Create();
        }
    }

    public class FactoryException : Exception
    {
        public FactoryException() { }
    }
}
