/*
 * Reads, records, updates and deletes rows of the Activity table, which logs what actors did with
 * documents, all scoped to one peer. Queries build SQL text from an action, an activity type, an
 * actor filter and optional time bounds. They run it through DBCommand on the peer's OLE DB
 * connection and wrap the resulting DataTable in an RDF. When the peer is remote, most lookups and
 * collaboration calls go to the peer's web service through Web_ methods, which pass any exception
 * to ExceptionWrapper.HandleWebException and then call themselves again. Collaboration methods
 * keep matching rows on the source, receiver and acting peers in step by calling the same method
 * on each peer's Activities.
 */
namespace LansaRel.Core {
	using System;
	using System.Text;
	using System.Data;
	using System.Data.OleDb;
	using LansaRel.Rdf;
	using LansaRel.Win32;
	using System.Collections;

	/// <summary>
	/// مجموعه عملیاتهای ثبت شده
	/// </summary>
	public class Activities {
		/// <summary>
		/// Table name placed into every SQL statement built in this class.
		/// </summary>
		private const string ACTVTable = "Activity";
				/// <summary>
				/// Peer whose configuration, current actor, name, IP and connection string scope
				/// every query here; set only by the constructors.
				/// </summary>
				private Peer peer = null;
		internal Activities(Peer peer){
			this.peer = peer;
		}
		
		/// <summary>
		/// The serialized XML argument is not read, so this constructor behaves like the
		/// one-argument one.
		/// </summary>
		internal Activities(Peer peer, string SerXml){
			this.peer = peer;
		}
		#region Query
		#region Documents History
		/// <summary>
		/// دستیابی عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="activityType">نوع عملیاتهای ثبت شده</param>
		/// <returns>مجموعه عملیاتهای ثبت شده منطبق</returns>
		public RDF Search(eAction Action, eActivityType activityType){
			// Passing -1 for both times means no time bound, and a null sort expression means no
			// Order By clause.
			return Search(Action, activityType, false, -1, -1, null);
		}
		
		/// <summary>
		/// دستیابی عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="activityType">نوع عملیاتهای ثبت شده</param>
		/// <returns>مجموعه عملیاتهای ثبت شده منطبق</returns>
		public RDF Search(eAction Action, eActivityType activityType, string sortExpression){
			return Search(Action, activityType, false, -1, -1, sortExpression);
		}
		
		/// <summary>
		/// دستیابی عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="activityType">نوع عملیاتهای ثبت شده</param>
		/// <param name="forAllActors">همه عاملان؟</param>
		/// <returns>مجموعه عملیاتهای ثبت شده منطبق</returns>
		public RDF Search(eAction Action, eActivityType activityType, bool forAllActors){
			return Search(Action, activityType, forAllActors, -1, -1, null);
		}
		
		/// <summary>
		/// دستیابی عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="activityType">نوع عملیاتهای ثبت شده</param>
		/// <param name="fromTime">بپس از این زمان</param>
		/// <param name="toTime">تا قبل از این زمان</param>
		/// <returns>مجموعه عملیاتهای ثبت شده منطبق</returns>
		public RDF Search(eAction Action, eActivityType activityType, DateTime fromTime, DateTime toTime){
			// Forwards to the DateTime overload below, which turns the bounds into file times.
			return Search(Action, activityType, false, fromTime, toTime);
		}
		
		/// <summary>
		/// دستیابی عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="activityType">نوع عملیاتهای ثبت شده</param>
		/// <param name="forAllActors">همه عاملان؟</param>
		/// <param name="fromTime">بپس از این زمان</param>
		/// <param name="toTime">تا قبل از این زمان</param>
		/// <returns>مجموعه عملیاتهای ثبت شده منطبق</returns>
		public RDF Search(eAction Action, eActivityType activityType, bool forAllActors, DateTime fromTime, DateTime toTime){
			// DateTime.MinValue and DateTime.MaxValue mean an open end and become -1, which the
			// private Search treats as no bound. Any other time becomes a Windows file time
			// (100-nanosecond ticks since 1601 UTC), the form in which ActTime is written by
			// InsertActivity.
			long fromFile = (fromTime != DateTime.MinValue) ? fromTime.ToFileTime() : -1;
			long toFile = (toTime != DateTime.MaxValue) ? toTime.ToFileTime() : -1;
			
			return Search(Action, activityType, forAllActors, fromFile, toFile, null);
		}

		/// <summary>
		/// Builds one SELECT. The base filters on ActionID and optional IsActive, then the actor
		/// filter, time bounds and sort are appended in that order. Example: Send, ActiveOnly, not
		/// all actors, no times, no sort gives SELECT * FROM Activity WHERE ActionID IN ( n ) AND
		/// IsActive = 1 AND ACRID IN ( 'id' ), where n is the integer value of Send.
		/// </summary>
		private RDF Search(eAction Action, eActivityType activityType, bool forAllActors, long fromTime, long toTime, string sortExpression){
			string loActive = string.Empty;
			string strSQL = string.Empty;
			string strWhere = string.Empty;
			string loActionID = string.Empty;
			string ArrActorsID = string.Empty;
			string ActorKindProperty = string.Empty;

			// Listing every actor's rows requires ManageAuditing; the check runs before any SQL is
			// built or run.
			if (forAllActors){
				peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			}
			
			// Any other activity type adds no IsActive condition, so active and inactive rows both
			// match.
			switch (activityType){
				case eActivityType.ActiveOnly: 
					loActive = "AND IsActive = 1"; break;
				case eActivityType.Inactive: 
					loActive = "AND IsActive = 0"; break;
			}
			loActionID = ((int)Action).ToString();
			// The actor ID is single-quoted with embedded quotes doubled, ready for the IN list.
			ArrActorsID = "'" + SqlEscape(peer.Actor.ID) + "'";
			ActorKindProperty = "ACRID";

			switch (Action){
				case eAction.Open :
					// Open searches keep only rows that have neither an ActorIP nor a PeerName.
					loActive += " AND ActorIP is null AND PeerName is null";
					break;
				// Receive and ReceiveReadOnly are searched together. The filter moves to the
				// receiver column and also matches the group key built from the integer of
				// eActorKind.ActorGroup, a pipe and this peer's IP.
				case eAction.Receive : case eAction.ReceiveReadOnly :
					loActionID = String.Format("{0},{1}", (int)eAction.Receive, (int)eAction.ReceiveReadOnly);
					ArrActorsID = "'" + SqlEscape(peer.Actor.ID) + @"', '" + (int)eActorKind.ActorGroup + "|" + SqlEscape(peer.IP) + "'";
					ActorKindProperty = "ReciverACRID";
					break;
			}
			
			Enumerator enumerator = new Enumerator();
			strSQL = String.Format("SELECT * FROM {0} WHERE ActionID IN ( {1} ) {2}", ACTVTable, loActionID, loActive);
			
			// Without forAllActors, rows are limited to this actor, or to the receiver keys chosen
			// above.
			if (!forAllActors)
				strSQL += @" AND " + ActorKindProperty + " IN ( " + ArrActorsID + " ) ";
			
			if (fromTime > -1){
				// ActTime is cast to the type named by SpecialTypeNumber so it compares as a
				// number. Both bounds are strict, so a row stamped exactly at fromTime or toTime
				// is left out.
				strWhere += String.Format(" AND ( Cast(ActTime As {0}) > {1} )", peer.Config.SpecialTypeNumber , fromTime);
			}
			if (toTime > -1){
				strWhere += String.Format(" AND ( Cast(ActTime As {0}) < {1} )", peer.Config.SpecialTypeNumber, toTime);
			}
			strSQL += strWhere;
			
			// A non-empty sort expression is appended as raw text only after IsSortExpression
			// accepts it; otherwise an ArgumentException is thrown and nothing is queried.
			if (sortExpression != null && sortExpression.Length > 0){
				if (!IsSortExpression(sortExpression))
					throw new ArgumentException("sortExpression");
				strSQL = strSQL + " Order By " + sortExpression;
			}
			
			return Fill(strSQL);
		}

		/// <summary>
		/// Returns the rows whose ACVID equals the given number, with no privilege check and no
		/// remote path.
		/// </summary>
		public RDF Search(int ACVID){
				return Fill(String.Format("SELECT * FROM {0} WHERE ACVID= {1}", ACTVTable, ACVID));
		}

		/// <summary>
		/// Runs the query on a fresh DBCommand. Each result column is named with a fixed Activity
		/// schema prefix ending in '#' plus the column name, in column order, and the table and
		/// names go to RDF.
		/// </summary>
		private RDF Fill(string sql){
			DataTable dt;
			
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			dbCommand.ExecQuery(sql,out dt);
			
			ArrayList cols = new ArrayList();
			
			foreach(DataColumn dc in dt.Columns){
				cols.Add("http://www.lansarel.com/schemas/Activity#" + dc.ColumnName);
			}

			return new RDF(dt, cols);
		}
		#endregion
		#region Get Document History
		/// <summary>
		/// دستیابی به مجموعه عملیاتهای ثبت شده محتوای خاص
		/// </summary>
		/// <param name="docID">کد مورد بررسی</param>
		/// <returns>مجموعه عملیاتهای ثبت شده منطبق با محتوای مورد نظر</returns>
		public RDF GetDocumentHistory(int docID)
		{
			// A remote peer answers through its web service, and the local privilege check below
			// is skipped.
			if (peer.IsRemote)
				return Web_GetDocumentHistory(docID);
			
			// Reading a document's history locally requires ViewDocumentHistory.
			peer.Actor.CheckPrivilege(ePrivilege.ViewDocumentHistory);
			
			// Matches the document ID and only rows whose SourcePeerName is this peer's name, with
			// quotes in the name doubled.
			string sql = string.Format(@"SELECT * FROM {0} WHERE DID = {1} AND SourcePeerName = '{2}'", ACTVTable, docID, peer.Name.Replace("'", "''"));
			return Fill(sql);
		}

		private RDF Web_GetDocumentHistory(int docID)
		{
			// Returns only once the service call succeeds. An exception escapes only if
			// HandleWebException throws it; otherwise the method calls itself again.
			try {
				return new RDF(peer.lansarelService.Activities_GetDocumentHistory(docID));
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_GetDocumentHistory(docID);
			}
		}

		/// <summary>
		/// دستیابی به توصیف فهرستی شناسه های مجموعه عملیاتهای ثبت شده محتوای خاص
		/// </summary>
		/// <param name="docID">کد مورد بررسی</param>
		/// <returns>توصیف فهرستی شناسه های مجموعه عملیاتهای ثبت شده منطبق با محتوای مورد</returns>
		public Enumerator EnumActivities(int docID)
		{
			if (peer.IsRemote)
				return Web_EnumActivities(docID);
			
			peer.Actor.CheckPrivilege(ePrivilege.ViewDocumentHistory);
			
			// Collects the ACVID of each matching row, in the order the query returns them.
			Enumerator enumerator = new Enumerator();
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);

			string sql = string.Format(@"SELECT ACVID FROM {0} WHERE DID = {1} AND SourcePeerName = '{2}'", ACTVTable, docID, peer.Name.Replace("'", "''"));
			
			DataRow[] rows;
			dbCommand.ExecQuery(sql, out rows);
			
			// A conversion failure ends the loop silently; the IDs already added are still
			// returned.
			if (rows.Length > 0) {
				try {
					for (int i=0; i< rows.Length; i++)
						enumerator.Add(Convert.ToInt32(rows[i][0]));
				} catch {
				}
			}
			
			return enumerator;
		}

		private Enumerator Web_EnumActivities(int docID)
		{
			string serXml;
			
			try {
				serXml = peer.lansarelService.Activities_EnumActivities(docID);
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_EnumActivities(docID);
			}
			
			// The service returns the ID list as serialized XML, which the Enumerator rebuilds.
			return new Enumerator(serXml);
		}
		#endregion
		#region Clear History
		/// <summary>
		/// پاکسازی همه عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		public void Clear(eAction Action){
			// Clears only this actor's rows for the action, with no time bounds.
			Clear(Action, false);
		}

		/// <summary>
		/// پاکسازی همه عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="forAllActors">همه عاملان؟</param>
		public void Clear(eAction Action, bool forAllActors){
			// MinValue and MaxValue become -1 in the overload below, meaning no bounds.
			Clear(Action, forAllActors, DateTime.MinValue, DateTime.MaxValue);
		}

		/// <summary>
		/// پاکسازی همه عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="fromTime">بپس از این زمان</param>
		/// <param name="toTime">تا قبل از این زمان</param>
		public void Clear(eAction Action, DateTime fromTime, DateTime toTime){
			Clear(Action, false, fromTime, toTime);
		}

		/// <summary>
		/// پاکسازی همه عملیاتهای ثبت شده برای عملگری خاص
		/// </summary>
		/// <param name="Action">عملگر</param>
		/// <param name="forAllActors">همه عاملان؟</param>
		/// <param name="fromTime">بپس از این زمان</param>
		/// <param name="toTime">تا قبل از این زمان</param>
		public void Clear(eAction Action, bool forAllActors, DateTime fromTime, DateTime toTime){
			// Same open-end rule as in Search: the extreme DateTime values become -1, and other
			// times become file times.
			long fromFile = (fromTime != DateTime.MinValue) ? fromTime.ToFileTime() : -1;
			long toFile = (toTime != DateTime.MaxValue) ? toTime.ToFileTime() : -1;
			
			// -1 as ACVID means no single-row restriction.
			Clear(-1, Action, forAllActors, fromFile, toFile);
		}

		/// <summary>
		/// پاکسازی یک عملیات ثبت شده خاص
		/// </summary>
		/// <param name="ACVID">کد عملیات پاک سازی خواهد شود.</param>
		public void Clear(int ACVID){
			// ENull drops the ActionID filter, so the row with this ACVID is removed whatever its
			// action, provided it meets the inactive-collaboration conditions in the method below.
			Clear(ACVID, eAction.ENull, false, -1, -1);
		}

		/// <summary>
		/// Deletes inactive collaboration rows matching the filters and physically deletes the
		/// temporary documents they alone referenced. It then throws if a remaining row still
		/// points at a document held by an active favorite row. The shared condition text Default
		/// is reused by every statement, so all of them act on the same row set.
		/// </summary>
		private void Clear(int ACVID, eAction Action, bool forAllActors, long fromTime, long toTime){
			string ActionChk = string.Empty;
			string strWhere = string.Empty;
			string strActionID = string.Empty;
			string Default = string.Empty;

			if (forAllActors){
				peer.Actor.CheckPrivilege(ePrivilege.ManageAuditing);
			}
			
			// Start from the single action ID; the switch below may widen it or clear it.
			strActionID = ((int)Action).ToString();

			switch (Action){
				case eAction.Send : case eAction.Open :
					// Send and Open restrict rows to this actor's ACRID. Other actions outside the
					// Receive cases get no actor condition.
					ActionChk = string.Format("ACRID = '{0}'", SqlEscape(peer.Actor.ID));
					break;
				case eAction.Receive : case eAction.ReceiveReadOnly :
					// Receive and ReceiveReadOnly rows belong to this actor or to this peer's
					// group key and are cleared together.
					ActionChk = string.Format("ReciverACRID In ('{0}','{1}')", SqlEscape(peer.Actor.ID), (int)eActorKind.ActorGroup + "|" + SqlEscape(peer.IP));
					strActionID = String.Format("{0},{1}", (int)eAction.Receive, (int)eAction.ReceiveReadOnly);
					break;
				case eAction.ENull :
					// ENull leaves the action list empty, so no ActionID IN condition is added
					// below.
					strActionID = "";
				break;
			}

			// Only inactive rows are ever cleared. They must have a CollaborationID or an ActionID
			// equal to the integer value of eActorKind.Collaboration.
			Default = String.Format("FROM {0} WHERE (CollaborationID IS NOT NULL OR ActionID = {1}) AND IsActive = 0", ACTVTable, (int)eActorKind.Collaboration);
			if (strActionID != "")
				Default += String.Format(" AND ActionID IN ( {0} )", strActionID);
				
			if (ACVID != -1)
				Default += String.Format(" AND ACVID = {0}", ACVID);

			// The actor condition is skipped when clearing for all actors, since ManageAuditing
			// was already checked.
			if (!forAllActors && ActionChk.Length > 0)
				Default += " AND " + ActionChk;

			// Same strict numeric time bounds as in Search.
			if (fromTime > -1){
				strWhere += String.Format(" AND ( Cast(ActTime As {0}) > {1} )", peer.Config.SpecialTypeNumber , fromTime);
			}
			if (toTime > -1){
				strWhere += String.Format(" AND ( Cast(ActTime As {0}) < {1} )", peer.Config.SpecialTypeNumber, toTime);
			}
			Default += strWhere;

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			DataRow[] rowsDID;
			// Active rows with a negative DID and the Collaboration action value; their DIDs are
			// temporary documents still in use and must be kept.
			string strFavorite = String.Format("FROM {0} WHERE DID < 0 AND ActionID = {1} AND IsActive = 1", ACTVTable, (int)eActorKind.Collaboration);
			// Reads the negative DIDTemp values of the rows to be cleared that no active favorite
			// uses. This must run before the DELETE, which removes the rows holding these values.
			dbCommand.ExecQuery(String.Format("SELECT DIDTemp {0} AND DIDTemp IS NOT NULL AND DIDTemp < 0 AND DIDTemp NOT IN ( SELECT DID {1})", Default, strFavorite), out rowsDID);
			// Deletes the matching rows that have no temporary document or one not in use. Rows
			// whose temporary document is still in use remain and are reported below.
			dbCommand.ExecQuery(String.Format("DELETE {0} AND (DIDTemp IS NULL OR DIDTemp NOT IN ( SELECT DID {1}))", Default, strFavorite));

			// Each collected temporary document is deleted physically. A failure is ignored so the
			// remaining documents are still tried.
			for (int i=0; i <rowsDID.Length; i++ ){
				try{
					peer.Documents.Get(Convert.ToInt32(rowsDID[i][0])).Delete(eDelete.Physical, true, true);
				}
				catch{
				}
			}
			
			// Active favorite rows whose DID is still referenced by a remaining cleared-row
			// candidate. The first one raises a DocumentException naming its document and actor,
			// after the deletions above have already happened.
			dbCommand.ExecQuery(String.Format("SELECT DID, DocName, ActorName {0} AND DID IN (SELECT DIDTemp {1})", strFavorite, Default), out rowsDID);
			if (rowsDID.Length > 0){
				throw new DocumentException(peer.Documents.Get(Convert.ToInt32(rowsDID[0][0])), String.Format(RC.Messages.Already.Open, rowsDID[0][1].ToString(), rowsDID[0][2].ToString()));
			}
			
		}
		#endregion
		#region Get Activity
		/// <summary>
		/// دستیابی به یک عملیات ثبت شده
		/// </summary>
		/// <param name="rdf">مرجع</param>
		/// <param name="actvID">کد عملیات ثبت شده</param>
		/// <returns>یک نمونه از رخداد عملیاتهای ثبت شده</returns>
		public Activity Get(RDF rdf, int actvID){
			// Builds the activity from an RDF already loaded, with no remote check and no query.
			return new Activity(rdf, actvID);
		}
		
		/// <summary>
		/// دستیابی به یک عملیات ثبت شده
		/// </summary>
		/// <param name="actvID">کد عملیات ثبت شده</param>
		/// <returns>یک نمونه از رخداد عملیاتهای ثبت شده</returns>
		public Activity Get(int actvID){
			// A remote peer returns the activity as serialized XML from its service.
			if (peer.IsRemote)
				return Web_Get(actvID);
			
			return new Activity(peer, actvID);
		}
		
		private Activity Web_Get(int actvID)
		{
			string serXml;
			
			try {
				serXml = peer.lansarelService.Activities_Get(actvID);
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_Get(actvID);
			}
			
			return new Activity(peer, serXml);
		}
		#endregion
		#region Set Favorites
		/// <summary>
		/// دستیابی به یک عملیات ثبت شده
		/// </summary>
		/// <param name="action">عملگر</param>
		/// <param name="docID">کد سند</param>
		/// <param name="version">ویرایش سند</param>
		/// <returns>یک نمونه از رخداد عملیاتهای ثبت شده</returns>
		public Activity Get(eAction action, int docID, string version){
			// Finds the activity for an action on a given document and version, locally or through
			// the service.
			if (peer.IsRemote)
				return Web_Get(action, docID, version);
			
			return new Activity(peer, action, docID, version);
		}

		/// <summary>
		/// دستیابی به یک عملیات ثبت شده
		/// </summary>
		/// <param name="action">عملگر</param>
		/// <param name="docIDTemp">کد سند موقت</param>
		/// <returns>یک نمونه از رخداد عملیاتهای ثبت شده</returns>
		public Activity Get(eAction action, int docIDTemp){
			// Same lookup keyed by a temporary document ID instead of a document ID and version.
			if (peer.IsRemote)
				return Web_Get(action, docIDTemp);
			
			return new Activity(peer, action, docIDTemp);
		}

		private Activity Web_Get(eAction action, int docID, string version)
		{
			string serXml;
			
			try {
				// Retries in the same way as the other Web_ methods until the call succeeds or the
				// handler throws.
				serXml = peer.lansarelService.Activities__Get(action, docID, version);
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_Get(action, docID, version);
			}
			
			return new Activity(peer, serXml);
		}

		private Activity Web_Get(eAction action, int docIDTemp)
		{
			string serXml;
			
			try {
				serXml = peer.lansarelService.Activities___Get(action, docIDTemp);
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_Get(action, docIDTemp);
			}
			
			return new Activity(peer, serXml);
		}
		#endregion
		#region SQL
		/// <summary>
		/// Any failure, including a missing connection, is swallowed, so the caller gets no signal
		/// that nothing was deleted.
		/// </summary>
		internal void Remove(int actId){
			try{
				DBCommand dbc = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = String.Format("Delete from {0} where ACVID = {1}", ACTVTable, actId);
				dbc.ExecQuery(sql);
			}
			catch{}
		}

		/// <summary>
		/// setStm goes into the SQL unchanged, so callers must supply already escaped column
		/// assignments.
		/// </summary>
		internal void Update(int actId, string setStm){
			Update(setStm, "ACVID = " + actId);
		}

		/// <summary>
		/// Both fragments are inserted as raw SQL. Errors are swallowed, so a failed update looks
		/// like a successful one.
		/// </summary>
		internal void Update(string setStm, string whereStm){
			try{
				DBCommand dbc = new DBCommand(peer.Config.OleDBConnectionString);
				string sql = String.Format("UPDATE {0} SET {1} WHERE {2}", ACTVTable, setStm, whereStm);
				dbc.ExecQuery(sql);
			}
			catch{}
		}
		#endregion
		#region Favorite
		/// <summary>
		/// افزودن در فهرست موردعلاقه
		/// </summary>
		/// <param name="activity">فعالیت مورد نظر جهت افزودن </param>
		public int AddFavorite(Activity activity){
			// Anything other than an AddToFavorites activity returns 0 without touching the
			// database.
			if (activity.Action != eAction.AddToFavorites)
				return 0;
			
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			try {
				// Inserted as a non-collaboration row; InsertActivity writes the new ID back into
				// the activity through the ref argument.
				InsertActivity(dbCommand, ref activity, false);
			} catch (Exception e) {
				throw new LansaRelException(e.Message, e);
			}
			return activity.ID;
		}
		
		/// <summary>
		/// حذف از فهرست موردعلاقه
		/// </summary>
		/// <param name="activityId">شماره فعالیت مورد نظر جهت حذف</param>
		public void RemoveFavorite(int activityId){
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			// The ActionID condition ensures only favorite rows can be removed by this call.
			string sql = string.Format("Delete from {0} where ACVID = {1} and ActionID = {2}", ACTVTable, activityId, (int)eAction.AddToFavorites);
			dbCommand.ExecQuery(sql);
		}

		/// <summary>
		/// تغییر نام فایل مورد علاقه
		/// </summary>
		/// <param name="actId">کد فعالیت مورد علاقه جهت تغییر نام </param>
		/// <param name="newName">نام جدید</param>
		public void RenameFavorite(int actId, string newName){
			// The comment column name comes from configuration. The N prefix keeps Unicode names,
			// and doubled quotes keep apostrophes literal. Update swallows errors.
			Update(string.Format(" {0} = N'{1}'", this.peer.Config.SpecialFieldComment, newName.Replace("'", "''")), string.Format("ACVID = {0} and ActionID = {1}", actId, (int)eAction.AddToFavorites));
		}
		#endregion
		#region Individual
		internal int Add(eAction action, Document doc){
			return Add(action, doc, "");
		}
		
		/// <summary>
		/// Wraps the insert in a transaction; on any error it rolls back and rethrows as
		/// LansaRelException carrying the original message.
		/// </summary>
		internal int Add(eAction action, Document doc, string comment){
			int ACVID = 0;
			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			try{
				dbCommand.BeginTransaction();
				// A version is recorded only for documents of a remote or non-default peer.
				// Otherwise null is passed and stored as an empty string.
				if (doc.Peer.IsRemote || !doc.Peer.IsDefaultInstance){
					ACVID = Add(dbCommand, action, doc, doc.LastVersion, comment);
				} else {
					ACVID = Add(dbCommand, action, doc, null, comment);
				}
				
				dbCommand.Commit();
				return ACVID;
			} catch (Exception e) {
				dbCommand.RollBack();
				throw new LansaRelException(e.Message, e);
			}
		}
		
		internal int Add(DBCommand dbCommand, eAction action, Document doc, string sVersion){
			return Add(dbCommand, action, doc, sVersion, "");
		}
		
		/// <summary>
		/// Records an active activity by this peer's actor. The receiver is the document peer's
		/// actor, and the time is the current local time. The row is inserted on the given command,
		/// so it shares the caller's transaction.
		/// </summary>
		internal int Add(DBCommand dbCommand, eAction action, Document doc, string sVersion, string comment){
			Activity activity = new Activity(peer);

			activity.Action = action;
			activity.ActorID = peer.Actor.ID;
			activity.ActorName = peer.Actor.FullName;
			activity.ReciverACRID = doc.Peer.Actor.ID;
			activity.ReciverActorName = doc.Peer.Actor.FullName;
			activity.DocID = doc.ID;
			activity.DocVersion = (null == sVersion) ? "" : sVersion;
			activity.DocName = doc.Name;
			activity.DocSize = doc.Size;
			activity.SourcePeerIP = doc.Peer.IP;
			activity.SourcePeerName = doc.Peer.Name;
			activity.ActTime = DateTime.Now;
			activity.IsActive = true;
			activity.Comment = comment;

			InsertActivity(dbCommand, ref activity, false);
			return activity.ID;
		}
		#endregion
		#region Collaboration
		/// <summary>
		/// دستیابی به یک عملیات ثبت شده از نوع سند مشترک
		/// </summary>
		/// <param name="CollaborationID">کد ردیابی سند در فرستاده شده</param>
		/// <returns>یک نمونه از نوع عملیاتهای ثبت شده از نوع سند مشترک</returns>
		public Activity CollaborationGet(string CollaborationID){
			// Always looks up the local peer, whatever peer this instance belongs to.
			return new Activity(Peers.LocalPeer, CollaborationID, eAction.ENull);
		}

		/// <summary>
		/// Gets a activity
		/// </summary>
		public Activity Get(string SerXml){
			return new Activity(peer, SerXml);
		}

		/// <summary>
		/// پایان سند مشترک
		/// </summary>
		/// <param name="CollaborationID">کد ردیابی سند در فرستاده شده نزد فرستنده</param>
		/// <param name="DeAction">نوع عملگر</param>
		/// <param name="ignoreException">صرفنظر از بروز خطاهای جزئی همگام سازی</param>
		public void CollaborationDeActive(string CollaborationID, eAction DeAction, bool ignoreException){
			// Loads the collaboration row from the local peer; an ID of 0 means no row was found
			// and nothing is done.
			Activity act = new Activity(Peers.LocalPeer, CollaborationID, eAction.ENull);
			if (act.ID == 0)
				return;
			
			act.DeAction = DeAction;
			act.DeActTime = DateTime.Now;
			
			Peer Src = null;
			Peer Dst = null;
			Peer Self = null;
			
			// Resolves the source, receiver and acting peers, reusing a peer already resolved when
			// names match, so each name is fetched at most once.
			if(act.SourcePeerName == Peers.LocalPeer.Name){
				Src = Peers.LocalPeer;
			} else {
				try{
					Src = Peers.GuestGet(act.SourcePeerName, null);
				}
				catch{
					// With ignoreException set, a failed lookup leaves the peer null. A later call
					// through it then fails inside a try and is ignored in the same way.
					if (!ignoreException) throw;
				}
			}

			if(act.ReciverPeerName == Peers.LocalPeer.Name){
				Dst = Peers.LocalPeer;
			} else {
				if (act.ReciverPeerName == act.SourcePeerName)
					Dst = Src;
				else {
					try{ 
						Dst = Peers.GuestGet(act.ReciverPeerName, null);
					}
					catch {
						if (!ignoreException) throw;
					}
				}
			}
			if(act.PeerName == Peers.LocalPeer.Name) {
				Self = Peers.LocalPeer;
			} else {
				if (act.PeerName == act.SourcePeerName)
					Self = Src;
				else {
					if (act.PeerName == act.ReciverPeerName)
						Self = Dst;
					else {
						try
						{							
							Self = Peers.GuestGet(act.PeerName, null);
						}
						catch {
							if (!ignoreException) throw;
						}
					}
				}
			}
			
			// The shared activity object's Action is switched before each call, because each
			// peer's CollaborationDeActive finds its row by CollaborationID and Action.
			act.Action = eAction.Send;
			try{
				Src.Activities.CollaborationDeActive(act);
				Document d = Src.Documents.Get(act.DocID);
				// A checked-out source document is reassigned to the source peer's actor and then
				// undone, so it ends up no longer checked out.
				if (d.Status.Equals(eDocumentStatus.CheckedOut)) {
					d.ReCheckout(Src.Actor.ID, Src.Actor.FullName);
					d.UndoCheckout();
				}
			} catch {
				if (!ignoreException) throw;
			}
			
			try{
				act.Action = eAction.Receive;
				Dst.Activities.CollaborationDeActive(act);
			} catch {
				if (!ignoreException) throw;
			}
			
			// The acting peer keeps its own Send row only when it differs from the source, so it
			// is updated only in that case.
			if (act.PeerName != act.SourcePeerName) {
				try{
					act.Action = eAction.Send;
					Self.Activities.CollaborationDeActive(act);
				} catch {
					if (!ignoreException) throw;
				}
			}
		}

		/// <summary>
		/// پایان سند مشترک
		/// </summary>
		/// <param name="activity">یک نمونه از نوع عملیاتهای ثبت شده از نوع سند مشترک</param>
		public void CollaborationDeActive(Activity activity){
			// A remote peer forwards the serialized activity to its service and does nothing
			// locally.
			if (peer.IsRemote)
			{	
				Web_CollaborationDeActive(activity);
				return;
			}
			
			// A Receive with no matching row falls back to ReceiveReadOnly and adopts that action,
			// so the UPDATE below targets the row that exists; any other miss returns quietly.
			Activity lActivity = new Activity(peer, activity.CollaborationID, activity.Action);
			if (lActivity.ID == 0)
			{
				if (activity.Action.Equals(eAction.Receive))
				{
					lActivity = new Activity(peer, activity.CollaborationID, eAction.ReceiveReadOnly);
					if (lActivity.ID == 0)
						return;
					else
						activity.Action = lActivity.Action;
				}
				else
				{
					return;
				}
			}
			string strSet = string.Empty;
			
			// Receiver fields are set only when provided. Each fragment starts with a comma
			// because it follows DIDTemp in the SET list.
			if (activity.ReciverACRID != null)
				strSet += string.Format(", ReciverACRID = '{0}'", SqlEscape(activity.ReciverACRID));
			
			if (activity.ReciverActorName != null)
				strSet += string.Format(", ReciverActorName = '{0}'", activity.ReciverActorName.Replace("'", "''"));

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			// Marks the row inactive and stamps DeActTime with the current time as file-time text,
			// not the activity's own DeActTime.
			string acvSql = String.Format(@"UPDATE {0} SET IsActive = 0 , DeActTime = '{1}' ,DeActionID = {2} , DIDTemp = {3} {4} WHERE CollaborationID = '{5}' AND ActionID={6}", ACTVTable,
																			DateTime.Now.ToFileTime().ToString(), (int)activity.DeAction, activity.DIDTemp, strSet, SqlEscape(activity.CollaborationID), (int)activity.Action) ;
			dbCommand.ExecQuery(acvSql);
			

			// Send raises the sent event and is logged only on the source peer. Receive kinds
			// raise the received event and are logged only when this peer is not the acting peer.
			switch (activity.Action){
				case eAction.Send :
					peer.EventServer.OnCollaborationSentDeActive(lActivity.ID, lActivity.ActorID, (activity.SourcePeerName == peer.Name) ? lActivity.SourcePeerName : lActivity.PeerName, null);
					if (activity.SourcePeerName == peer.Name)
						ActivityLog.Add(peer, activity.DeAction, activity , eLogType.Success);
					break;
				case eAction.Receive : case eAction.ReceiveReadOnly :
						peer.EventServer.OnCollaborationReceivedDeActive(lActivity.ID, lActivity.ReciverACRID, null);
						if (peer.Name != activity.PeerName)
							ActivityLog.Add(peer, activity.DeAction, activity , eLogType.Success);
						break;
			}
		}
		
		private void Web_CollaborationDeActive(Activity activity)
		{
			try {
				peer.lansarelService.Activities_CollaborationDeActive(activity.Serialize());
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				Web_CollaborationDeActive(activity);
			}
		}

		/// <summary>
		/// پایان سند مشترک
		/// </summary>
		/// <param name="activity">یک نمونه از نوع عملیاتهای ثبت شده از نوع سند مشترک</param>
		public void CollaborationDelete(Activity activity){
			if (peer.IsRemote) {
				Web_CollaborationDelete(activity);
				return;
			}

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			// Removes every row with this CollaborationID, whatever its action.
			string acvSql = string.Format(@"DELETE FROM {0} WHERE CollaborationID = '{1}'", ACTVTable, SqlEscape(activity.CollaborationID));
			dbCommand.ExecQuery(acvSql);
			
			// ReceiveReadOnly raises no event here, unlike in CollaborationDeActive.
			switch (activity.Action){
				case eAction.Send :
					peer.EventServer.OnCollaborationSentDeActive(activity.ID, activity.ActorID, (activity.SourcePeerName == peer.Name) ? activity.SourcePeerName : activity.PeerName, null);
					if (activity.SourcePeerName == peer.Name)
						ActivityLog.Add(peer, eAction.Send, activity, eLogType.Success);
					break;
				case eAction.Receive :
					peer.EventServer.OnCollaborationReceivedDeActive(activity.ID, activity.ReciverACRID, null);
					break;
			}
		}
		
		private void Web_CollaborationDelete(Activity activity)
		{
			try {
				peer.lansarelService.Activities_CollaborationDelete(activity.Serialize());
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				Web_CollaborationDelete(activity);
			}
		}

		/// <summary>
		/// ثبت یک سند مشترک
		/// </summary>
		/// <param name="reciverActor">گیرنده</param>
		/// <param name="documents">مجموعه ای از اسناد</param>
		/// <param name="comment"> توضیحات </param>
		internal static void CollaborationAdd(Actor reciverActor, ArrayList documents, string comment)
		{
			// One Activity object is reused for every document, so the per-document fields are
			// overwritten on each pass.
			Activity act = new Activity(Peers.LocalPeer);

			act.Action = eAction.Send;
			act.ActTime = DateTime.Now;
			act.Comment = comment;
			act.DeAction = eAction.ENull;
			act.DeActTime = DateTime.Now;
			act.DIDTemp = 0;
			act.ID = 0;
			act.IsActive = false;
			act.ReciverACRID = reciverActor.ID;
			act.ReciverActorName = reciverActor.Name;
			act.ReciverPeerIP = null;
			act.ReciverPeerName = null;

			foreach(Document doc in documents)
			{
				// A null CollaborationID makes the document's peer insert a new row and generate
				// the ID.
				act.CollaborationID = null;
				act.DocID = doc.ID;
				act.DocName = doc.Name;
				act.DocSize = doc.Size;
				act.DocVersion = doc.LastVersion;
				act.SourcePeerIP = doc.Peer.IP;
				act.SourcePeerName = doc.Peer.Name;

				act.PeerName = System.Environment.MachineName;
				act.ActorIP = doc.Peer.IP;
				act.ActorID = doc.Peer.Actor.ID;
				act.ActorName = doc.Peer.Actor.FullName;

				// Records the send on the document's own peer under that peer's actor and keeps
				// the returned CollaborationID.
				act.CollaborationID = doc.Peer.Activities.CollaborationAdd(act);
				
				// The same CollaborationID is then recorded on the local peer under the local
				// actor, skipped when the document's peer is the local one.
				act.PeerName = System.Environment.MachineName;
				act.ActorIP = Peers.LocalPeer.IP;
				act.ActorID = Peers.LocalPeer.Actor.ID;
				act.ActorName = Peers.LocalPeer.Actor.FullName;
				if (doc.Peer.Name != Peers.LocalPeer.Name)
					Peers.LocalPeer.Activities.CollaborationAdd(act);
			}
		}

		/// <summary>
		/// ثبت یک سند مشترک
		/// </summary>
		/// <param name="activity">یک نمونه از نوع عملیاتهای ثبت شده از نوع سند مشترک</param>
		/// <returns>کد ردیابی سند در فرستاده شده</returns>
		public string CollaborationAdd(Activity activity){
			if (peer.IsRemote) {
				return Web_CollaborationAdd(activity);
			}
			// ActTime and DeActTime are both set to the same current time before insertion.
			activity.DeActTime = activity.ActTime = DateTime.Now;

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			// A null CollaborationID marks a new collaboration, so InsertActivity will generate
			// the ID.
			bool isNew = activity.CollaborationID == null;
			// A favorite is detected when either actor ID starts with the digits of
			// eActorKind.Collaboration's integer value.
			bool forFavorite = activity.ActorID.StartsWith(((int)eActorKind.Collaboration).ToString()) || activity.ReciverACRID.StartsWith(((int)eActorKind.Collaboration).ToString()) ;
			try{
				if (isNew){
					InsertActivity(dbCommand, ref activity, true);
				} else {
					// For an existing ID, a Send arriving back at its source peer is not inserted.
					// Otherwise a row is inserted only if none exists with this ID and action,
					// then reloaded so later steps use the stored ID.
					if (activity.Action != eAction.Send || activity.SourcePeerName != peer.Name) {
						DataRow[] r;
						string sql = string.Format("SELECT COUNT(*) FROM {0} WHERE CollaborationID='{1}' AND ActionID={2}", ACTVTable, SqlEscape(activity.CollaborationID), (int)activity.Action);
						dbCommand.ExecQuery(sql, out r);
						if (Convert.ToInt32(r[0][0]) == 0) {
							InsertActivity(dbCommand, ref activity, true);
						}
						activity = new Activity(peer, activity.CollaborationID, activity.Action);
					}
				}
				
				// A new, non-favorite collaboration acted on by its source peer is neither logged
				// here nor announced by a Send event.
				if (isNew && !forFavorite && activity.PeerName == activity.SourcePeerName){
				}else{
					ActivityLog.Add(peer, activity.Action, activity, eLogType.Success);
				}
				
				switch (activity.Action){
					case eAction.Send :
						if (isNew && !forFavorite && activity.PeerName == activity.SourcePeerName){
						}else{
							// New collaborations report the source peer name; existing ones report
							// the acting peer name.
							peer.EventServer.OnCollaborationSent(activity.ID, activity.ActorID, (isNew) ? activity.SourcePeerName : activity.PeerName, null);
						}
						break;
					case eAction.Receive : case eAction.ReceiveReadOnly :
						peer.EventServer.OnCollaborationReceived(activity.ID, activity.ReciverACRID, null);
						break;
				}
				// Returns the generated ID for new rows, or the existing one.
				return activity.CollaborationID;
			}
			catch (Exception e){
				throw new LansaRelException(e.Message, e);
			}
		}

		private string Web_CollaborationAdd(Activity activity) {
			try {
				return peer.lansarelService.Activities_CollaborationAdd(activity.Serialize());
			} catch (Exception exp) {
				ExceptionWrapper.HandleWebException(peer, exp);
				return Web_CollaborationAdd(activity);
			}
		}
		#endregion
		#endregion

		/// <summary>
		/// Passes every activity field to the Insert_Activity procedure, with 1 or -1 first to mark
		/// a collaboration insert. A null command gets a new one on the peer's connection.
		/// </summary>
		private void InsertActivity(DBCommand dbCommand, ref Activity activity, bool isCollab){
			if (dbCommand == null) {
				dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			}

			object[] returnIDs = dbCommand.ExecProcedure("Insert_Activity",
				(isCollab) ? 1 : -1,
				System.Data.OleDb.OleDbType.Integer,
				activity.CollaborationID,
				Convert.ToInt32(activity.Action),
				activity.ActorIP,
				activity.PeerName,
				activity.ActorID,
				activity.ActorName,
				activity.ReciverPeerIP,
				activity.ReciverPeerName,
				activity.ReciverACRID,
				activity.ReciverActorName,
				activity.SourcePeerIP,
				activity.SourcePeerName,
				activity.DocID,
				activity.DIDTemp,
				activity.DocVersion,
				activity.DocName,
				activity.DocSize,
				activity.ActTime.ToFileTime().ToString(),
				Convert.ToInt32(activity.IsActive),
				Convert.ToInt32(activity.DeAction),
				(activity.DeActTime == DateTime.MinValue) ? null : activity.DeActTime.ToFileTime().ToString(),
				activity.Comment);
			
			// The procedure's first returned value is the new ACVID, written back through the ref
			// argument.
			activity.ID = Convert.ToInt32(returnIDs[0]);
			if (isCollab && activity.CollaborationID == null){
				// A new collaboration's ID is the source peer IP, a dot and the new ACVID, so a
				// row with ACVID 42 gets an ID ending in ".42".
				activity.CollaborationID = string.Format("{0}.{1}", activity.SourcePeerIP, activity.ID);
			}
		}

		/// <summary>
		/// Treats both null and the literal text NULL, in any letter case, as missing.
		/// </summary>
		private bool IsNull(string var){
			if (var == null || var.ToUpper() == "NULL")
				return true;
			return false;
		}

		/// <summary>
		/// Doubles single quotes for SQL literals; null stays null.
		/// </summary>
		private static string SqlEscape(string value){
			return (value == null) ? null : value.Replace("'", "''");
		}

		/// <summary>
		/// Accepts comma-separated items of a column name and an optional ASC or DESC in any case.
		/// A name may be wrapped in brackets and may use only letters, digits, underscores and
		/// dots. "Name DESC, [ACVID]" passes; "Name DESC ASC" (three tokens) and "Doc-Name" fail.
		/// </summary>
		private static bool IsSortExpression(string value){
			foreach (string part in value.Split(',')){
				string[] tokens = part.Trim().Split(new char[]{' ', '\t'}, StringSplitOptions.RemoveEmptyEntries);
				if (tokens.Length == 0 || tokens.Length > 2)
					return false;
				if (tokens.Length == 2 && string.Compare(tokens[1], "ASC", true) != 0 && string.Compare(tokens[1], "DESC", true) != 0)
					return false;
				string name = tokens[0];
				// Brackets are stripped only when the name both starts with '[' and ends with ']'.
				if (name.Length > 1 && name[0] == '[' && name[name.Length - 1] == ']')
					name = name.Substring(1, name.Length - 2);
				if (name.Length == 0)
					return false;
				foreach (char c in name){
					if (!char.IsLetterOrDigit(c) && c != '_' && c != '.')
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Rewrites one row by ACVID. ActionID, DID, DIDTemp, DocSize and IsActive are always set;
		/// text columns are set only when IsNull reports a value.
		/// </summary>
		internal void CollaborationUpdate(Activity activity){
			string SQL;
			StringBuilder strBuilder = new StringBuilder();
			strBuilder.AppendFormat("UPDATE {0} SET ", ACTVTable);
			// CollaborationID carries its own trailing comma because ActionID always follows.
			// Since ActionID is always present, the SET list is never empty and every later
			// fragment can start with a comma.
			if (!IsNull(activity.CollaborationID))
				strBuilder.AppendFormat("CollaborationID = '{0}', ", SqlEscape(activity.CollaborationID));
			
			strBuilder.AppendFormat("ActionID = {0}", (int)activity.Action);
			
			if (!IsNull(activity.ActorIP))
				strBuilder.AppendFormat(", ActorIP = '{0}'", SqlEscape(activity.ActorIP));
			
			if (!IsNull(activity.PeerName))
				strBuilder.AppendFormat(", PeerName = '{0}'", activity.PeerName.Replace("'", "''"));
			
			if (!IsNull(activity.ActorID))
				strBuilder.AppendFormat(", ACRID = '{0}'", SqlEscape(activity.ActorID));
			
			if (!IsNull(activity.ActorName))
				strBuilder.AppendFormat(", ActorName = '{0}'", activity.ActorName.Replace("'", "''"));
			
			if (!IsNull(activity.ReciverPeerIP))
				strBuilder.AppendFormat(", ReciverPeerIP = '{0}'", SqlEscape(activity.ReciverPeerIP));
			
			if (!IsNull(activity.ReciverPeerName))
				strBuilder.AppendFormat(", ReciverPeerName = '{0}'", activity.ReciverPeerName.Replace("'", "''"));
			
			if (!IsNull(activity.ReciverACRID))
				strBuilder.AppendFormat(", ReciverACRID = '{0}'", SqlEscape(activity.ReciverACRID));
			
			if (!IsNull(activity.ReciverActorName))
				strBuilder.AppendFormat(", ReciverActorName = '{0}'", activity.ReciverActorName.Replace("'", "''"));
			
			if (!IsNull(activity.SourcePeerIP))
				strBuilder.AppendFormat(", SourcePeerIP = '{0}'", SqlEscape(activity.SourcePeerIP));
			
			if (!IsNull(activity.SourcePeerName))
				strBuilder.AppendFormat(", SourcePeerName = '{0}'", activity.SourcePeerName.Replace("'", "''"));
			
			strBuilder.AppendFormat(", DID = {0}", activity.DocID);
			
			strBuilder.AppendFormat(", DIDTemp = {0}", activity.DIDTemp);
			
			if (!IsNull(activity.DocVersion))
				strBuilder.AppendFormat(", DocVersion = '{0}'", SqlEscape(activity.DocVersion));
			
			if (!IsNull(activity.DocName))
				strBuilder.AppendFormat(", DocName = N'{0}'", activity.DocName.Replace("'", "''"));
			
			strBuilder.AppendFormat(", DocSize = {0}", activity.DocSize);
			
			// ToFileTime throws for times before 1601 UTC. The catch then leaves ActTime unchanged
			// instead of failing the update.
			try{
				string sActTime = activity.ActTime.ToFileTime().ToString();
				strBuilder.AppendFormat(", ActTime = '{0}'", sActTime);
			}
			catch{}
			
			strBuilder.AppendFormat(", IsActive = {0}", Convert.ToInt16(activity.IsActive));

			// ENull leaves DeActionID as stored.
			if (activity.DeAction != eAction.ENull)
				strBuilder.AppendFormat(", DeActionID = {0}", (int)activity.DeAction);

			try{
				string sDeActTime = activity.DeActTime.ToFileTime().ToString();
				strBuilder.AppendFormat(", DeActTime = '{0}'", sDeActTime);
			}
			catch{}

			// Comment goes into the configured comment column as a Unicode literal.
			if (!IsNull(activity.Comment))
				strBuilder.AppendFormat(", {0} = N'{1}'", this.peer.Config.SpecialFieldComment, activity.Comment.Replace("'", "''"));

			// The newline pair only separates the WHERE clause; ACVID selects the single row to
			// rewrite.
			strBuilder.AppendFormat("\n\rWHERE ACVID = {0}", activity.ID);

			SQL = strBuilder.ToString();

			DBCommand dbCommand = new DBCommand(peer.Config.OleDBConnectionString);
			dbCommand.ExecQuery(SQL);
		}
	}
}
