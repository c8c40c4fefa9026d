/*
 * Wraps one database transaction from which objects are opened only for read, so a using block
 * ends it. Init, Dispose and the protected Commit share m_trans. Commit commits the transaction
 * through MidaVexSynchronizationContext.Send, then disposes it and clears it. Because of this,
 * Init can be called again: it ends the current transaction before starting a new one.
 */
using System;
using EvnoTec.ZaldeLix.DatabaseServices;

namespace EvnoTec.ZaldeLix.MidaVex
{
	/// <summary>
	/// 概念模块，只读的Transaction，实现Using，回收问题 
	/// </summary>
	public class MidaVexReadOnlyTrans : IDisposable
	{
		protected Transaction m_trans;

		public virtual Transaction Transaction
		{
			get { return m_trans; }
		}

		public MidaVexReadOnlyTrans()
		{
		}

		public MidaVexReadOnlyTrans(Database db)
		{
			Init(db);
		}

		public virtual bool Init(Database db)
		{
			// 支持多次Init
			Commit();

			m_trans = db.TransactionManager.StartTransaction();
			return m_trans != null;
		}

		public virtual void Dispose()
		{
			Commit();
		}

		public virtual DBObject GetObject(ObjectId objid)
		{
			return GetObject(objid, false);
		}

		/// <summary>
		/// If the open fails, the exception goes to NetExceptionProcess and is not rethrown, so
		/// callers get null.
		/// </summary>
		public virtual DBObject GetObject(ObjectId objid, bool openErased)
		{
			DBObject obj = null;
			try
			{
				// 注意把open Mode变成只读的
				obj = m_trans.GetObject(objid, OpenMode.ForRead, openErased);
			}
			catch (Exception error)
			{
				Windows.Data.RibbonUpdataEngine.NetExceptionProcess(error);
			}

			return obj;
		}

		protected virtual void Commit()
		{
			if (m_trans != null)
			{
				MidaVexSynchronizationContext.Send(() => m_trans.Commit());

				m_trans.Dispose();
				m_trans = null;
			}
		}
	}
}
