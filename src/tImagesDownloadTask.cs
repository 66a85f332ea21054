/*
 * Fetches StoreImage objects from Parse on a worker thread. It gets up to 1000, ordered by packId
 * and updated after the player's stored timestamp. Start launches the thread. Callers poll IsDone
 * and then read m_results, which is null if the query faulted or was cancelled.
 */
using System;
using System.Threading; 
using System.Collections;
using System.Collections.Generic;
using Parse;


public class tImagesDownloadTask {

	private object m_Handle=new System.Object();
	private bool m_bIsDone=false;
	private Thread m_Thread;
	public IEnumerable<ParseObject>  m_results;

	/// <summary>
	/// Access goes through a lock, so the worker's write is seen by the thread that polls it.
	/// </summary>
	public bool IsDone{

		get{bool tmp;
			lock(m_Handle){
				tmp = m_bIsDone;
			}
			return tmp;
		}
		set
		{
			lock(m_Handle){
				m_bIsDone = value;
			}
		}
	}

	public void Start()
	{
		m_Thread=new Thread(Run);
		m_Thread.Start ();
	}

	public virtual void Abort(){
		m_Thread.Abort ();
	}

	private void ThreadFunction() {
	
		m_results=null;
		
		bool bFinished=false;
		
		var dateTime= tPlayer.Get().GetStoreImagesTimeStamp();
		
		ParseQuery<ParseObject> query = ParseObject.GetQuery("StoreImage").Limit(1000).OrderBy("packId").WhereGreaterThan("updatedAt",dateTime);
		
		// The continuation writes m_results before setting the flag, so the loop below exits only
		// after the results are stored.
		query.FindAsync().ContinueWith(task => {
			
			if (!task.IsFaulted && !task.IsCanceled)
				m_results=task.Result;
			Volatile.Write(ref bFinished,true);
		});
		
		while (Volatile.Read(ref bFinished)==false) {
			
		}

	}
	
	private void Run()
	{
		ThreadFunction();
		// Set only after ThreadFunction returns, so m_results is final once IsDone reads true.
		IsDone=true;
	}
	
	}
