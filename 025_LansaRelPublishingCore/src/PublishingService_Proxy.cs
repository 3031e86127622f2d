/*
 * Exposes a remotable publishing service that keeps publish lists, their documents, external users
 * and per-document access rights in SQL Server, and emails recipients when a list is published or
 * republished. The constructor resolves the shared Everyone user ID once. Every read and write
 * uses that ID to separate list-wide access on non-secure lists from per-user access on secure
 * lists. Read methods open a connection, fill DataTables through stored procedures or queries, and
 * then join the rows in memory through Hashtable indexes that map IDs to list positions. Publish
 * and Republish write inside a SqlTransaction, commit, and only then send SMTP mail, so a failed
 * send leaves the database changes in place.
 */
using System;
using System.Text;
using System.Web;
using System.Runtime.Remoting.Messaging;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Diagnostics.CodeAnalysis;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;

using System.Configuration;
using System.Net.Mail;
using System.Collections;
using System.Collections.Generic;

namespace LansaRel.Publishing.Core
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remote callers get a proxy and every call runs in the
    /// hosting process. The lifetime override at the end keeps that object alive.
    /// </summary>
    [Serializable]
	public class PublishingService : System.MarshalByRefObject
    {

        /// <summary>
        /// Database ID of the shared Everyone user, set once in the constructor. Non-secure lists
        /// grant access through it, and the read methods use it to split EveryoneUser from
        /// ExternalUsers.
        /// </summary>
        private int everyoneId;
        /// <summary>
        /// Cached connection string, filled on the first use of ConString.
        /// </summary>
        private string conString;

    private string ConString
    {
        get
        {
            // Reads "PublishingConnectionString" from configuration only while the field is still
            // null, so later calls reuse the cached value.
            if (conString == null)
            {
                conString = ConfigurationManager.ConnectionStrings["PublishingConnectionString"].ConnectionString;
            }
            if (conString == null)
                throw new Exception(Resource.ConnectionStringError);
            return conString;
        }
    }

    /// <summary>
    /// Opens a connection only to look up, or create through InsertUser, the user built from
    /// Resource.Everyone. Constructing the service therefore needs a reachable database and may add
    /// that user row the first time.
    /// </summary>
    public PublishingService() 
    {
        SqlConnection con = new SqlConnection(ConString);
        con.Open(); 
        this.everyoneId = GetExternalUserId(new ExternalUser(0, Resource.Everyone, null), con, null);
        con.Close();        
    }

    /// <summary>
    /// Copies the PublishList columns by name with direct casts, so a DBNull in any of them throws
    /// InvalidCastException. Rows come from PublishList queries or the GetPublishList and
    /// GetDocumentPublishLists procedures.
    /// </summary>
    private void DataRowToPublishList(DataRow dr, PublishList pl)
    {
        pl.ID = (int)dr["ID"];
        pl.Name = (string)dr["Name"];
        pl.IsSecure = (bool)dr["IsSecure"];
        pl.FSServer = (string)dr["FSServer"];
        pl.FSUser = (string)dr["FSUser"];
        pl.Url = (string)dr["Url"];
        pl.PublishDate = (DateTime)dr["PublishDate"];
    }

    /// <summary>
    /// ID is the list-document row's own key, which access rows refer to as PLDID, while DID is the
    /// caller's document ID. Size must arrive as bigint for the long cast to succeed.
    /// </summary>
    private void DataRowToDocument(DataRow dr, PublishDocument pd)
    {
        pd.ID = (int)dr["ID"];
        pd.DocID = (int)dr["DID"];
        pd.Name = (string)dr["Name"];
        pd.Size = (long)dr["Size"];
    }

    /// <summary>
    /// The ID column becomes the first constructor argument, the one that ExternalUserAccess.EUID
    /// is read from elsewhere in this class.
    /// </summary>
    private ExternalUserAccess DataRowToExternalUserAccess(DataRow dr)
    {
        return new ExternalUserAccess((int)dr["ID"], (int)dr["Permission"], (string)dr["Comment"]);
    }

    /// <summary>
    /// Each random byte picks one character: its index is the byte modulo the alphabet length. With
    /// this 65-character alphabet, a byte of 200 gives index 200 % 65 = 5. The alphabet has no
    /// lowercase 'l'.
    /// </summary>
    private string CreatePassword(int length)
    {
        string chars = "abcdefghijkmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!@$?";
        byte[] data = new byte[length];
        char[] result = new char[length];
        int GenChrsLen = chars.Length;

        System.Security.Cryptography.RNGCryptoServiceProvider crypto = new System.Security.Cryptography.RNGCryptoServiceProvider();
        crypto.GetBytes(data);
        for (int i = 0; i < length; i++)
        {
            result[i] = chars[data[i] % GenChrsLen];
        }
        return new string(result);
    }

    /// <summary>
    /// Loads web.config from the application base directory on every call and returns one attribute
    /// of the mailSettings smtp element, such as "from". A missing element or attribute throws
    /// NullReferenceException.
    /// </summary>
    private string GetConfigValue(string name)
    {
        string configPath = AppDomain.CurrentDomain.BaseDirectory + "web.config";
        ConfigXmlDocument configDoc = new ConfigXmlDocument();
        configDoc.Load(configPath);
        XmlNode node = configDoc.SelectSingleNode("/configuration/system.net/mailSettings/smtp");
        return node.Attributes[name].Value;
    }

    /// <summary>
    /// Matches users by email case-insensitively by comparing uppercased values. When none matches,
    /// it calls InsertUser with an empty password and a name cut before the '@', so an email of the
    /// form name@domain yields name, and an address without '@' is used whole. The given
    /// transaction lets Publish roll the new row back.
    /// </summary>
    private int GetExternalUserId(ExternalUser eu, SqlConnection connection, SqlTransaction transaction)
    {
        string cmdText = "select ID from ExternalUser Where UPPER(Email)=@Email";
        SqlCommand cmd = new SqlCommand(cmdText, connection, transaction);
        cmd.Parameters.Add("@Email", SqlDbType.VarChar).Value = eu.Email.ToUpper();
        Object id = cmd.ExecuteScalar();
        // ExecuteScalar returns null when no row matched; the scalar that InsertUser returns is
        // taken as the new user's ID.
        if (id == null)
        {
            cmd = new SqlCommand("InsertUser", connection, transaction);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Email", SqlDbType.VarChar).Value = eu.Email;
            string name = eu.Email.IndexOf('@') == -1 ? eu.Email : eu.Email.Substring(0, eu.Email.IndexOf('@'));
            cmd.Parameters.Add("@Name", SqlDbType.VarChar).Value = name;
            cmd.Parameters.Add("@Password", SqlDbType.VarChar).Value = "";
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
        else
        {
            return Convert.ToInt32(id);
        }
    }

    /// <summary>
    /// GetPermissionDescription tests these values as bit masks, and both Review and Finalize
    /// include the View bit.
    /// </summary>
    private enum ePermission
    {
        View = 1,
        Review = 3,
        Finalize = 5
    }

    /// <summary>
    /// Worked values: 1 gives ForView; 3 gives ForReview because 3&amp;5=1; 5 gives
    /// ForViewAndFinalize because 5&amp;3=1; 7 gives ForReviewAndFinalize because 7&amp;3=3 and
    /// 7&amp;5=5.
    /// </summary>
    private string GetPermissionDescription(int permission)
    {
        bool canReview = (permission & (int)ePermission.Review) == (int)ePermission.Review;
        bool canFinalize = (permission & (int)ePermission.Finalize) == (int)ePermission.Finalize;
        if (canFinalize)
        {
            if (!canReview)
                return Resource.ForViewAndFinalize;
            else
                return Resource.ForReviewAndFinalize;
        }
        else
            if (canReview)
                return Resource.ForReview;
            else
                return Resource.ForView;
    }

    /// <summary>
    /// Adds one access row through InsertPLDoc, linking a list, a document row and an external
    /// user. A null comment is stored as an empty string.
    /// </summary>
    private void InsertDocumentAccess(int plId, int docId, int euid, int permission, string comment, SqlConnection connection, SqlTransaction transaction)
    {
        SqlCommand cmd = new SqlCommand("InsertPLDoc", connection, transaction);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
        cmd.Parameters.Add("@PLDID", SqlDbType.Int).Value = docId;
        cmd.Parameters.Add("@EUID", SqlDbType.Int).Value = euid;
        cmd.Parameters.Add("@Permission", SqlDbType.Int).Value = permission;
        cmd.Parameters.Add("@Comment", SqlDbType.VarChar).Value = (comment == null ? "" : comment);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Looks for a non-empty password this user already has on any list of the same file server. It
    /// returns the password in the last filled row, or null when there is none, and Publish uses
    /// this to keep a user's existing password.
    /// </summary>
    private string GetExternalUserPassword(string fsServer, int euid, SqlConnection connection, SqlTransaction transaction)
    {
        DataTable dt = new DataTable();
        string cmdText;
        // euid is an int, so formatting it into the text adds only digits; the server name goes in
        // as a parameter.
        cmdText = string.Format("Select Password from PublishList, PublishListUser Where PublishList.ID=PublishListUser.PLID and PublishList.FSServer=@FSServer and EUID={0} and Password<>''", euid);
        SqlCommand cmd = new SqlCommand(cmdText, connection, transaction);
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);
        if (dt.Rows.Count > 0)
            return (string)dt.Rows[dt.Rows.Count - 1][0];
        else
            return null;
    }

    /// <summary>
    /// This helper and the Get* helpers after it each run one stored procedure on a connection the
    /// caller has already opened and return the filled DataTable. None of them opens or closes the
    /// connection.
    /// </summary>
    private DataTable GetDocumentPublishLists(string fsServer, string fsUser, int docId, SqlConnection connection)
    {
        DataTable dt = new DataTable();

        // Returns the lists of this server and owner that contain docId; the docId overload of
        // GetPublishLists walks these rows.
        SqlCommand cmd = new SqlCommand("GetDocumentPublishLists", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        cmd.Parameters.Add("@FSUser", SqlDbType.NVarChar).Value = fsUser;
        cmd.Parameters.Add("@DocID", SqlDbType.Int).Value = docId;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    private DataTable GetPublishList(string fsServer, int plId, SqlConnection connection)
    {
        DataTable dt = new DataTable();

        SqlCommand cmd = new SqlCommand("GetPublishList", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    private DataTable GetPublishListExternalUsers(SqlConnection connection, int plId)
    {
        DataTable dt = new DataTable();

        SqlCommand cmd = new SqlCommand("GetPublishListExternalUsers", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    private DataTable GetPublishListDocuments(SqlConnection connection, int plId)
    {
        DataTable dt = new DataTable();

        SqlCommand cmd = new SqlCommand("GetPublishListDocuments", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    private DataTable GetPublishListExternalUserAccesses(SqlConnection connection, int plId)
    {
        DataTable dt = new DataTable();

        SqlCommand cmd = new SqlCommand("GetPublishListExternalUserAccesses", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    private DataTable GetDocumentExternalUserAccesses(SqlConnection connection, int plId, int docId)
    {
        DataTable dt = new DataTable();
        
        SqlCommand cmd = new SqlCommand("GetDocumentExternalUserAccesses", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
        cmd.Parameters.Add("@DocID", SqlDbType.Int).Value = docId;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    /// <summary>
    /// Returns user rows for all of an owner's lists in one call; each row carries PLID so the
    /// caller can route it to its list.
    /// </summary>
    private DataTable GetPublishListsExternalUsers(SqlConnection connection, string fsServer, string fsUser)
    {
        DataTable dt = new DataTable();

        SqlCommand cmd = new SqlCommand("GetPublishListsExternalUsers", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        cmd.Parameters.Add("@FSUser", SqlDbType.NVarChar).Value = fsUser;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    /// <summary>
    /// Returns document rows for all of an owner's lists in one call, each tagged with its PLID.
    /// </summary>
    private DataTable GetPublishListsDocuments(SqlConnection connection, string fsServer, string fsUser)
    {
        DataTable dt = new DataTable();

        SqlCommand cmd = new SqlCommand("GetPublishListsDocuments", connection);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        cmd.Parameters.Add("@FSUser", SqlDbType.NVarChar).Value = fsUser;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        return dt;
    }

    /// <summary>
    /// Always returns 1 and touches neither the database nor configuration.
    /// </summary>
    public int GetStatus()
    {
        return 1;
    }

    /// <summary>
    /// Returns the distinct owners (FSUser) that have at least one list on the given server.
    /// </summary>
    public List<string> GetLansaRelUsers(string fsServer)
    {
        List<string> users = new List<string>();
        DataTable dt = new DataTable();
        
        SqlConnection con = new SqlConnection(ConString);
        con.Open();
        string queryString = "Select Distinct FSUser From PublishList Where FSServer=@FSServer";
        SqlDataAdapter dataAdapter = new SqlDataAdapter(queryString, con);
        dataAdapter.SelectCommand.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        dataAdapter.Fill(dt);
        con.Close();
        foreach (DataRow dr in dt.Rows)
        {
            users.Add((string)dr[0]);
        }
        return users;
	}

    /// <summary>
    /// Reads columns by position: the first is the user ID and the second becomes the
    /// ExternalUser's second constructor argument. The Everyone user is left out of the result.
    /// </summary>
    public List<ExternalUser> GetExternalUsers(string fsServer)
    {
        List<ExternalUser> users = new List<ExternalUser>();
        DataTable dt = new DataTable();

        SqlConnection con = new SqlConnection(ConString);
        con.Open();
        SqlCommand cmd = new SqlCommand("GetExternalUsers", con);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);
        con.Close();
        foreach (DataRow dr in dt.Rows)
        {
            if ((int)dr[0] != everyoneId)
                users.Add(new ExternalUser((int)dr[0], (string)dr[1], null));
        }
        return users;
    }

    /// <summary>
    /// Returns list names only, without loading documents or users.
    /// </summary>
    public List<string> GetPublishListNames(string fsServer, string fsUser)
    {
        List<string> names = new List<string>();
        DataTable dt = new DataTable();

        SqlConnection con = new SqlConnection(ConString);
        con.Open();
        string queryString = "select Name from PublishList Where FSServer=@FSServer and FSUser = @FSUser";
        SqlCommand cmd = new SqlCommand(queryString, con);
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        cmd.Parameters.Add("@FSUser", SqlDbType.NVarChar).Value = fsUser;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);
        con.Close();
        foreach (DataRow dr in dt.Rows)
        {
            names.Add((string)dr[0]);
        }
        return names;
    }

    /// <summary>
    /// Loads all of one owner's lists with queries in a fixed order: lists, then their users, then
    /// their documents, then per-list accesses. Each later step looks up positions recorded by an
    /// earlier one, so reordering the steps makes the Hashtable casts fail on missing keys.
    /// </summary>
    public List<PublishList> GetPublishLists(string fsServer, string fsUser)
    {
        List<PublishList> publishLists = new List<PublishList>();
 
        DataTable dt = new DataTable();
        
        SqlConnection con = new SqlConnection(ConString);
        con.Open();
        string queryString = "Select * from PublishList Where FSServer=@FSServer and FSUser=@FSUser";
        SqlCommand cmd = new SqlCommand(queryString, con);
        cmd.Parameters.Add("@FSServer", SqlDbType.NVarChar).Value = fsServer;
        cmd.Parameters.Add("@FSUser", SqlDbType.NVarChar).Value = fsUser;
        SqlDataAdapter da = new SqlDataAdapter(cmd);
        da.Fill(dt);

        // plIndex maps a list ID to its position in publishLists. plDocIndex maps
        // "listId:documentRowId" to the position in that list's Documents; for example, list 7
        // with document row 12 gives the key "7:12".
        Hashtable plIndex = new Hashtable();
        Hashtable plDocIndex = new Hashtable();

        PublishList pl;
        foreach (DataRow dr in dt.Rows)
        {
            pl = new PublishList();
            DataRowToPublishList(dr, pl);
            publishLists.Add(pl);
            plIndex[pl.ID] = publishLists.Count - 1;
        }

        DataTable dt2 = GetPublishListsExternalUsers(con, fsServer, fsUser);
        foreach (DataRow dr in dt2.Rows)
        {
            // The Everyone user's row becomes EveryoneUser rather than an entry in ExternalUsers,
            // and a null ViewDate stays null.
            if ((int)dr["ID"] == everyoneId)
                publishLists[(int)plIndex[(int)dr["PLID"]]].EveryoneUser = new ExternalUser((int)dr["ID"], (string)dr["Email"], null, (dr.IsNull("ViewDate") ? null : (DateTime?)dr["ViewDate"]));
            else
                publishLists[(int)plIndex[(int)dr["PLID"]]].ExternalUsers.Add(new ExternalUser((int)dr["ID"], (string)dr["Email"], null, (dr.IsNull("ViewDate") ? null : (DateTime?)dr["ViewDate"])));
        }

        DataTable dt3 = GetPublishListsDocuments(con, fsServer, fsUser);
        PublishDocument pd;
        int index;
        foreach (DataRow dr in dt3.Rows)
        {
            pd = new PublishDocument();
            DataRowToDocument(dr, pd);
            index = (int)plIndex[(int)dr["PLID"]];
            publishLists[index].Documents.Add(pd);
            // The access loops below rebuild the same key text from the list ID and the PLDID
            // column, so both forms must produce identical strings.
            plDocIndex[dr["PLID"].ToString() + ":" + pd.ID] = publishLists[index].Documents.Count - 1;
        }

        DataTable dt4;
        foreach (PublishList pl1 in publishLists)
        {
            // Runs one extra access query per list, on top of the bulk queries above.
            dt4 = GetPublishListExternalUserAccesses(con, pl1.ID);
            // Secure lists collect every access row for each document. Non-secure lists keep a
            // single EveryoneAccess, so when several rows name one document the last row wins.
            if (pl1.IsSecure)
            {
                foreach (DataRow dr in dt4.Rows)
                {
                    PublishDocument pd1 = pl1.Documents[(int)plDocIndex[pl1.ID.ToString() + ':' + (int)dr["PLDID"]]];
                    pd1.ExternalUserAccesses.Add(DataRowToExternalUserAccess(dr));
                }
            }
            else
            {
                foreach (DataRow dr in dt4.Rows)
                {
                    PublishDocument pd1 = pl1.Documents[(int)plDocIndex[pl1.ID.ToString() + ':' + (int)dr["PLDID"]]];
                    pd1.EveryoneAccess = DataRowToExternalUserAccess(dr);
                }
            }
        }
        
        con.Close();
        return publishLists;
	}

    /// <summary>
    /// Returns only the lists that contain docId, each holding just the matching document rows. The
    /// access step then treats Documents[0] as that document.
    /// </summary>
    public List<PublishList> GetPublishLists(string fsServer, string fsUser, int docId)
    {
        List<PublishList> publishLists = new List<PublishList>();
        DataTable dt;
        DataTable dt0;

        Hashtable plIndex = new Hashtable();
        
        SqlConnection con = new SqlConnection(ConString);
        con.Open();

        dt0 = GetDocumentPublishLists(fsServer, fsUser, docId, con);
        foreach (DataRow dr0 in dt0.Rows)
        {
            PublishList pl = new PublishList();
            DataRowToPublishList(dr0, pl);

            dt = GetPublishListDocuments(con, pl.ID);
            foreach (DataRow dr in dt.Rows)
            {
                // Keeps only rows whose DID equals docId, so the list's other documents are not
                // loaded.
                if ((int)dr["DID"] == docId)
                {
                   PublishDocument pd = new PublishDocument();
                   DataRowToDocument(dr, pd);
                   pl.Documents.Add(pd);
                }
            }
            publishLists.Add(pl);
        }

        foreach (PublishList pl in publishLists)
        {
            DataTable dt1 = GetPublishListExternalUsers(con, pl.ID);
            foreach (DataRow dr1 in dt1.Rows)
            {
                if ((int)dr1["ID"] == everyoneId)
                    pl.EveryoneUser = new ExternalUser((int)dr1["ID"], (string)dr1["Email"], null, (dr1["ViewDate"] == DBNull.Value ? null : (DateTime?)dr1["ViewDate"]));
                else
                    pl.ExternalUsers.Add(new ExternalUser((int)dr1["ID"], (string)dr1["Email"], null, (dr1["ViewDate"] == DBNull.Value ? null : (DateTime?)dr1["ViewDate"])));
            }

            // Fetches access rows for this list and this document only, so every row belongs to
            // Documents[0].
            DataTable dt2 = GetDocumentExternalUserAccesses(con, pl.ID, docId);

            if (pl.IsSecure)
            {
                foreach (DataRow dr2 in dt2.Rows)
                {
                    pl.Documents[0].ExternalUserAccesses.Add(DataRowToExternalUserAccess(dr2));
                }
            }
            else
            {
                // Non-secure lists read only the first access row.
                DataRow dr0 = dt2.Rows[0];
                pl.Documents[0].EveryoneAccess = DataRowToExternalUserAccess(dr0);
            }
        }

        con.Close();
        return publishLists;
    }

    /// <summary>
    /// Returns null when the server has no list with this ID. Otherwise it fills users, then
    /// documents, then accesses, in that order, because the access step finds document positions
    /// through docIndex.
    /// </summary>
    public PublishList GetPublishList(string fsServer, int plId)
    {
        PublishList pl = null;
       
        SqlConnection con = new SqlConnection(ConString);
        con.Open();

        DataTable dt = GetPublishList(fsServer, plId, con);
        if (dt.Rows.Count > 0)
        {
            pl = new PublishList();
            Hashtable docIndex = new Hashtable();
        
            DataRowToPublishList(dt.Rows[0], pl);

            DataTable dt1 = GetPublishListExternalUsers(con, plId);
            foreach (DataRow dr in dt1.Rows)
            {
                if ((int)dr["ID"] == everyoneId)
                    pl.EveryoneUser = new ExternalUser((int)dr["ID"], (string)dr["Email"], null, (dr["ViewDate"] == DBNull.Value ? null : (DateTime?)dr["ViewDate"]));
                else
                    pl.ExternalUsers.Add(new ExternalUser((int)dr["ID"], (string)dr["Email"], null, (dr["ViewDate"] == DBNull.Value ? null : (DateTime?)dr["ViewDate"])));
            }

            DataTable dt2 = GetPublishListDocuments(con, plId);
            foreach (DataRow dr in dt2.Rows)
            {
                PublishDocument pd = new PublishDocument();
                DataRowToDocument(dr, pd);
                pl.Documents.Add(pd);
                // docIndex maps a document row ID, which access rows carry as PLDID, to its
                // position in pl.Documents.
                docIndex[pd.ID] = pl.Documents.Count - 1;
            }

            DataTable dt3 = GetPublishListExternalUserAccesses(con, pl.ID);
            if (pl.IsSecure)
            {
                foreach (DataRow dr in dt3.Rows)
                {
                    PublishDocument pd = pl.Documents[(int)docIndex[(int)dr["PLDID"]]];
                    pd.ExternalUserAccesses.Add(DataRowToExternalUserAccess(dr));
                }
            }
            else
            {
                foreach (DataRow dr in dt3.Rows)
                {
                    PublishDocument pd = pl.Documents[(int)docIndex[(int)dr["PLDID"]]];
                    pd.EveryoneAccess = DataRowToExternalUserAccess(dr);
                }
            }
        }
        con.Close();
        return pl;
    }

    /// <summary>
    /// Writes a new list in one transaction: resolve or create users, insert the list, set its URL,
    /// insert documents and accesses, then link users with passwords. After the commit it emails
    /// each recipient other than Everyone and returns the new list ID.
    /// </summary>
    public int Publish(PublishList publishList)
    {
        SqlConnection con = new SqlConnection(ConString);
        con.Open();
        SqlTransaction trs = con.BeginTransaction();

        int plId;
        string url;
        // euIds maps each caller-side ExternalUser.ID to its database ID, so access entries can
        // name users by the caller's IDs. maxPermissions holds the highest permission value per
        // database user ID and feeds the email wording.
        Hashtable euIds = new Hashtable();
        Hashtable maxPermissions = new Hashtable();

        try
        {
            foreach (ExternalUser eu in publishList.ExternalUsers)
            {
              //GetExternalUserId makes changes to ExternaUser table. It should see the transaction 
              //so that it can be atomic
                euIds[eu.ID] = GetExternalUserId(eu, con, trs);
            }

            SqlCommand cmd = new SqlCommand("InsertPublishList", con, trs);
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.Add("@Name", SqlDbType.VarChar).Value = publishList.Name;
            cmd.Parameters.Add("@FSServer", SqlDbType.VarChar).Value = publishList.FSServer;
            cmd.Parameters.Add("@FSUser", SqlDbType.VarChar).Value = publishList.FSUser;
            cmd.Parameters.Add("@IsSecure", SqlDbType.Bit).Value = publishList.IsSecure;
            // The URL depends on the generated list ID, so the list is inserted with an empty URL
            // that the update below fills in within the same transaction.
            cmd.Parameters.Add("@Url", SqlDbType.NVarChar).Value = "";
            cmd.Parameters.Add("@PublishDate", SqlDbType.DateTime).Value = publishList.PublishDate;
            plId = Convert.ToInt32(cmd.ExecuteScalar());

            // For list ID 42 the URL ends in "Default.aspx?pl=42"; only the configured base is
            // path-encoded.
            url = (System.Web.HttpUtility.UrlPathEncode(ConfigurationManager.AppSettings["PublishServerUrl"]) + "Default.aspx?pl=" + plId);

            
            string queryString = string.Format("Update PublishList set URL=@Url where ID={0}", plId);
            SqlCommand cmd1 = new SqlCommand(queryString, con, trs);
            cmd1.Parameters.Add("@Url", SqlDbType.NVarChar).Value = url;
            cmd1.ExecuteNonQuery();

            foreach (PublishDocument pd in publishList.Documents)
            {
                // Reads the whole content stream into one buffer and sends it as varbinary.
                // InsertDocument returns the new document row ID used for the access rows.
                byte[] buff = new byte[pd.Content.Length];
                pd.Content.Read(buff, 0, (int)pd.Content.Length);
                SqlCommand cmd0 = new SqlCommand("InsertDocument", con, trs);
                cmd0.CommandType = CommandType.StoredProcedure;
                cmd0.Parameters.Add("@DID", SqlDbType.Int).Value = pd.DocID;
                cmd0.Parameters.Add("@Name", SqlDbType.VarChar).Value = pd.Name;
                cmd0.Parameters.Add("@Size", SqlDbType.BigInt).Value = pd.Size;
                cmd0.Parameters.Add("@Content", SqlDbType.VarBinary).Value = buff;
                cmd0.Parameters.Add("@Metadata", SqlDbType.VarChar).Value = pd.Metadata;
                int plDocId = Convert.ToInt32(cmd0.ExecuteScalar());
                if (publishList.IsSecure)
                {
                    foreach (ExternalUserAccess ua in pd.ExternalUserAccesses)
                    {
                        // If an access names a user ID that is not among
                        // publishList.ExternalUsers, the Hashtable returns null and the unboxing
                        // throws, which the catch turns into a rollback.
                        int euId = (int)euIds[ua.EUID];
                        InsertDocumentAccess(plId, plDocId, euId, ua.Permission, ua.Comment, con, trs);
                        // Keeps the numeric maximum across documents: a user with permissions 1
                        // and 5 on two documents ends with 5, and a missing entry counts as 0.
                        maxPermissions[euId] = Math.Max((int?)maxPermissions[euId] ?? 0, ua.Permission);
                    }
                }
                else
                {
                    // Non-secure lists store one access row per document for the Everyone user,
                    // taken from EveryoneAccess.
                    InsertDocumentAccess(plId, plDocId, everyoneId, pd.EveryoneAccess.Permission, pd.EveryoneAccess.Comment, con, trs);
                    maxPermissions[everyoneId] = Math.Max((int?)maxPermissions[everyoneId] ?? 0, pd.EveryoneAccess.Permission);
                }
            }

            foreach (ExternalUser eu in publishList.ExternalUsers)
            {
                int euId = (int)euIds[eu.ID];
                if (publishList.IsSecure)
                {
                    // A password of "\r" asks to reuse the user's stored password from another
                    // list on the same server. If none is found, or the password is null or empty,
                    // a new 8-character password is generated. Non-secure lists skip this step.
                    if (eu.Password == "\r")
                        eu.Password = GetExternalUserPassword(publishList.FSServer, euId, con, trs);
                    if (eu.Password == null || eu.Password.Length == 0)
                        eu.Password = CreatePassword(8);
                }
                SqlCommand cmd2 = new SqlCommand("InsertPLUser", con, trs);
                cmd2.CommandType = CommandType.StoredProcedure;
                cmd2.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
                cmd2.Parameters.Add("@EUID", SqlDbType.Int).Value = euId;
                cmd2.Parameters.Add("@Password", SqlDbType.VarChar).Value = eu.Password == null ? "" : eu.Password;
                cmd2.ExecuteNonQuery();
            }
            // Non-secure lists also link the Everyone user to the list, with an empty password.
            if (!publishList.IsSecure)
            {
                SqlCommand cmd2 = new SqlCommand("InsertPLUser", con, trs);
                cmd2.CommandType = CommandType.StoredProcedure;
                cmd2.Parameters.Add("@PLID", SqlDbType.Int).Value = plId;
                cmd2.Parameters.Add("@EUID", SqlDbType.Int).Value = everyoneId;
                cmd2.Parameters.Add("@Password", SqlDbType.VarChar).Value = "";
                cmd2.ExecuteNonQuery();
            }

            trs.Commit();
        }
        catch
        {
            // The rollback undoes the user, list, document and access inserts alike, and then the
            // original exception propagates.
            trs.Rollback();
            throw;
        }
        con.Close();

        // Mail goes out after the commit, so a failed send throws to the caller while the list
        // stays published, and recipients after the failing one get no mail.
        string companyName = ConfigurationManager.AppSettings["CompanyName"];
        string emailSender = GetConfigValue("from");
        string emailDescription;
        string eumailBody;
        string permission;

        foreach (ExternalUser eu in publishList.ExternalUsers)
        {
            if ((int)euIds[eu.ID] != everyoneId)
            {
                // Secure lists describe the recipient's own highest permission; non-secure lists
                // use the Everyone maximum for every recipient.
                permission = GetPermissionDescription((int)maxPermissions[publishList.IsSecure ? (int)euIds[eu.ID] : everyoneId]);
                emailDescription = string.Format(Resource.EmailDescription, publishList.FSUser, companyName, permission);

                SmtpClient client = new SmtpClient();
                // Secure mails carry the URL with the email appended as un, plus the username and
                // password; non-secure mails carry only the URL.
                if (publishList.IsSecure)
                    eumailBody = string.Format("{0}\r\n\r\n{1}: {2}\r\n{3}: {4}\r\n{5}: {6}", emailDescription, Resource.URL, url + "&un=" + eu.Email, Resource.Username, eu.Email, Resource.Password, eu.Password);
                else
                    eumailBody = string.Format("{0}\r\n\r\n{1}: {2}", emailDescription, Resource.URL, url);

                // The parameterless SmtpClient takes its host settings from the same mailSettings
                // configuration that GetConfigValue reads the sender from.
                MailAddress from = new MailAddress(emailSender, Resource.LansaRelPublishing);
                MailAddress to = new MailAddress(eu.Email);
                MailMessage message = new MailMessage(from, to);
                message.Subject = string.Format(Resource.PublishingMailSubject, publishList.Name);
                message.Body = eumailBody;
                client.Send(message);
            }
        }

        return plId;
    }

    /// <summary>
    /// Replaces document content on an existing list. Each document is inserted as a new row, and
    /// the list's PublishListDocument entry is repointed from the old row ID (pd.ID) to the new
    /// one, all in one transaction. Afterwards every linked user except Everyone is emailed.
    /// </summary>
    public void Republish(PublishList publishList)
    {
        SqlConnection con = new SqlConnection(ConString);
        con.Open();
        SqlTransaction trs = con.BeginTransaction();
        
        try
        {
            foreach (PublishDocument pd in publishList.Documents)
            {
                byte[] buff = new byte[pd.Content.Length];
                pd.Content.Read(buff, 0, (int)pd.Content.Length);
                SqlCommand cmd = new SqlCommand("InsertDocument", con, trs);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@DID", SqlDbType.Int).Value = pd.DocID;
                cmd.Parameters.Add("@Name", SqlDbType.VarChar).Value = pd.Name;
                cmd.Parameters.Add("@Size", SqlDbType.BigInt).Value = pd.Size;
                cmd.Parameters.Add("@Content", SqlDbType.VarBinary).Value = buff;
                cmd.Parameters.Add("@Metadata", SqlDbType.VarChar).Value = pd.Metadata;
                int plDocId = Convert.ToInt32(cmd.ExecuteScalar());
                // Example: when list 7's document row 12 is replaced by new row 30, the update
                // sets PLDID=30 where PLID=7 and PLDID=12.
                string queryString = string.Format("update PublishListDocument set PLDID={0} Where PLID={1} and PLDID={2}", plDocId, publishList.ID, pd.ID);
                SqlCommand cmd1 = new SqlCommand(queryString, con, trs);
                cmd1.ExecuteNonQuery();
            }
            trs.Commit();
        }
        catch
        {
            trs.Rollback();
            throw;
        }

        // euPasswords maps each linked email to its stored list password, skipping the Everyone
        // row by a case-insensitive comparison with Resource.Everyone. Errors in this lookup are
        // swallowed, leaving the map partial or empty and sending fewer or no mails, while the
        // committed document changes remain.
        Hashtable euPasswords = new Hashtable();
        try
        {
            DataTable dt = new DataTable();
            string cmdText = string.Format("Select ExternalUser.Email, PublishListUser.Password from ExternalUser, PublishListUser Where ExternalUser.ID=PublishListUser.EUID and PLID={0}", publishList.ID);
            SqlCommand cmd = new SqlCommand(cmdText, con);
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            da.Fill(dt);
            foreach (DataRow dr in dt.Rows)
            {
                if (string.Compare((string)dr["Email"], Resource.Everyone, true) != 0)
                    euPasswords[dr["Email"]] = dr["Password"];
            }
        }
        catch { }
        con.Close();

        string url = (System.Web.HttpUtility.UrlPathEncode(ConfigurationManager.AppSettings["PublishServerUrl"]) + "Default.aspx?pl=" + publishList.ID);

        string companyName = ConfigurationManager.AppSettings["CompanyName"];
        string emailSender = GetConfigValue("from");
        string emailDescription;
        string eumailBody;

        // Sends one mail per collected email, with the same URL and body layout as Publish but the
        // republish wording.
        foreach (string email in euPasswords.Keys)
        {
            emailDescription = string.Format(Resource.EmailRepublishDescription, publishList.FSUser, companyName);

            SmtpClient client = new SmtpClient();
            if (publishList.IsSecure)
                eumailBody = string.Format("{0}\r\n\r\n{1}: {2}\r\n{3}: {4}\r\n{5}: {6}", emailDescription, Resource.URL, url + "&un=" + email, Resource.Username, email, Resource.Password, (string)euPasswords[email]);
            else
                eumailBody = string.Format("{0}\r\n\r\n{1}: {2}", emailDescription, Resource.URL, url);

            MailAddress from = new MailAddress(emailSender, Resource.LansaRelPublishing);
            MailAddress to = new MailAddress(email);
            MailMessage message = new MailMessage(from, to);
            message.Subject = string.Format(Resource.RepublishingMailSubject, publishList.Name);
            message.Body = eumailBody;
            client.Send(message);
        }
    }

    /// <summary>
    /// Calls the StopPublish procedure for each document and each user ID collected for it: the
    /// access EUIDs on secure lists, the Everyone ID otherwise. ua.EUID is passed as given, without
    /// the euIds mapping that Publish uses. No transaction is used, so an error midway leaves the
    /// earlier calls applied.
    /// </summary>
    public void StopPublish(PublishList publishList)
    {
        List<int> plEUIds = new List<int>();
        SqlConnection con = new SqlConnection(ConString);
        con.Open();

        foreach (PublishDocument pd in publishList.Documents)
        {
            if (publishList.IsSecure)
            {
                foreach (ExternalUserAccess ua in pd.ExternalUserAccesses)
                {
                    plEUIds.Add(ua.EUID);
                }
            }
            else
                plEUIds.Add(everyoneId);
            foreach (int euId in plEUIds)
            {
                SqlCommand cmd = new SqlCommand("StopPublish", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("@PLID", SqlDbType.Int).Value = publishList.ID;
                cmd.Parameters.Add("@PLDID", SqlDbType.Int).Value = pd.ID;
                cmd.Parameters.Add("@EUID", SqlDbType.Int).Value = euId;
                cmd.ExecuteScalar();
            }
        }
        con.Close();
    }

    /// <summary>
    /// Returning null gives this remoting object an infinite lease, so remoting does not disconnect
    /// it while the host runs.
    /// </summary>
    public override object InitializeLifetimeService()
    {
        return null;
    }

	}
}
