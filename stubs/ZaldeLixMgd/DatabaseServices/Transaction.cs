// Stand-in for the CAD host's managed API (EvnoTec.ZaldeLix.DatabaseServices): transactions. Objects are live in
// memory; aborting a transaction erases the objects it added.
using System;
using System.Collections.Generic;
using EvnoTec.ZaldeLix.Runtime;

namespace EvnoTec.ZaldeLix.DatabaseServices
{
    public partial class TransactionManager
    {
        private readonly Database m_db;
        private readonly List<Transaction> m_open = new List<Transaction>();

        internal TransactionManager(Database db)
        {
            m_db = db;
        }

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this, m_db);
            m_open.Add(tr);
            return tr;
        }

        public Transaction StartOpenCloseTransaction()
        {
            return StartTransaction();
        }

        public Transaction TopTransaction
        {
            get { return m_open.Count == 0 ? null : m_open[m_open.Count - 1]; }
        }

        public int NumberOfActiveTransactions
        {
            get { return m_open.Count; }
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return id.GetObject(mode, openErased);
        }

        internal void OnObjectAdded(DBObject obj)
        {
            if (TopTransaction != null)
                TopTransaction.m_added.Add(obj);
        }

        internal void Ended(Transaction tr)
        {
            m_open.Remove(tr);
        }
    }

    public partial class Transaction : IDisposable
    {
        private readonly TransactionManager m_manager;
        private bool m_ended;
        internal readonly List<DBObject> m_added = new List<DBObject>();

        internal Transaction(TransactionManager manager, Database db)
        {
            m_manager = manager;
        }

        public TransactionManager TransactionManager
        {
            get { return m_manager; }
        }

        public DBObject GetObject(ObjectId id, OpenMode mode)
        {
            return id.GetObject(mode, false);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            return id.GetObject(mode, openErased);
        }

        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            return id.GetObject(mode, openErased);
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add)
        {
            if (obj.Database == null)
                throw new Runtime.Exception(ErrorStatus.NoDatabase);
            if (!m_added.Contains(obj))
                m_added.Add(obj);
        }

        public void Commit()
        {
            if (m_ended)
                return;
            var outer = m_manager.TopTransaction;
            m_ended = true;
            m_manager.Ended(this);
            // Objects of a nested transaction belong to the outer one once committed.
            if (m_manager.TopTransaction != null && outer == this)
                m_manager.TopTransaction.m_added.AddRange(m_added);
        }

        /// <summary>Ends the transaction, erasing the objects that it added.</summary>
        public void Abort()
        {
            if (m_ended)
                return;
            m_ended = true;
            m_manager.Ended(this);
            foreach (var obj in m_added)
            {
                obj.Erase(true);
                if (obj.Database != null)
                {
                    var owner = obj.OwnerId.IsNull ? null : obj.Database.Lookup(obj.OwnerId.Handle.Value);
                    if (owner != null)
                        owner.RemoveOwned(obj);
                    obj.Database.RemoveObject(obj);
                }
            }
        }

        public void Dispose()
        {
            if (!m_ended)
                Abort();
        }
    }

    public partial class DBObject
    {
        /// <summary>Drops an object that this one owns.</summary>
        internal virtual void RemoveOwned(DBObject child)
        {
        }
    }
}
