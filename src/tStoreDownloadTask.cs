/*
 * Fetches up to 1000 Store rows that have both packId and packfile, ordered by packId, on a worker
 * thread. Start launches the thread. Callers poll IsDone, whose get and set go through a lock, and
 * then read m_results, which is null when the query faulted or was cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Linq; 
using UnityEngine;
using Parse;

/// <summary>
/// Runs a query on a parse server on a background thread
/// </summary>
public class tStoreDownloadTask
{
  private object m_Handle = new object();
  private bool m_bIsDone;
  private Thread m_Thread;
  public IEnumerable<ParseObject>  m_results;

	public bool IsDone
	{
		get
		{
		  bool tmp;
		  lock (m_Handle)
		  {
		    tmp = m_bIsDone;
		  }
		  return tmp;
		}
		set
		{
		  lock (m_Handle)
		  {
		    m_bIsDone = value;
		  }
		}
	}
  public void Start()
  {
    m_Thread = new Thread(Run);
    m_Thread.Start();
  }
  public virtual void Abort()
  {
    m_Thread.Abort();
  }

	void ThreadFunction()
	{
	  m_results = null;
	  bool bFinished = false;
	  DateTime timeStamp = tPlayer.Get().GetStoreItemsTimeStamp();
	  var query = from storeItem in ParseObject.GetQuery("Store")
	                                            .Limit(1000)
	                                            .WhereExists("packId")
	                                            .WhereExists("packfile")
	                                            .OrderBy("packId")
	              select storeItem;
	  // The callback stores the results and then raises bFinished with Volatile.Write. The loop
	  // below spins until then, so Run sets IsDone only after m_results is set.
	  query.FindAsync().ContinueWith(t => { m_results = (t.IsFaulted || t.IsCanceled) ? null : t.Result; Volatile.Write(ref bFinished, true); return; });

	  while( !Volatile.Read(ref bFinished) )
	  {
	  }
	}
  private void Run()
  {
    ThreadFunction();
    IsDone = true;
  }
}
