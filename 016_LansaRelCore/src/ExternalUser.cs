using System;

namespace LansaRel.Core
{
    /// <summary>외부 사용자.</summary>
    public class ExternalUser
    {
        /// <summary>ID.</summary>
        public int ID;
        /// <summary>이메일.</summary>
        public string Email;
        /// <summary>비밀번호.</summary>
        public string Password;
        /// <summary>최근 조회 일시.</summary>
        internal DateTime? viewDate;
        /// <summary>최근 조회 일시.</summary>
        public DateTime ViewDate
        {
            get { return (viewDate == null) ? DateTime.MinValue : (DateTime)viewDate; }
        }

        /// <summary>외부 사용자.</summary>
        public ExternalUser() { }
        
        /// <summary>외부 사용자.</summary>
        /// <param name="email">msn messenger address.</param>
        public ExternalUser(string email)
        {
            Email = email;
        }
        
        /// <summary>외부 사용자.</summary>
        /// <param name="id">id.</param>
        /// <param name="email">email.</param>
        /// <param name="password">password.</param>
        public ExternalUser(int id, string email, string password)
        {
            ID = id;
            Email = email;
            Password = password;
        }
        
        /// <summary>외부 사용자.</summary>
        /// <param name="id">id.</param>
        /// <param name="email">email.</param>
        /// <param name="password">password.</param>
        /// <param name="viewDate">viewDate.</param>
        internal ExternalUser(int id, string email, string password, DateTime? viewDate)
        {
            ID = id;
            Email = email;
            Password = password;
            this.viewDate = viewDate;
        }
    }

    /// <summary>ExternalUser collection class.</summary>
    public class ExternalUserCollection : Collection
    {
        /// <summary>컬렉션을 생성한다.</summary>
        /// <param name="pl">publish list.</param>
        internal ExternalUserCollection(PublishList pl)
        {
            publishList = pl;
            everyone = new ExternalUser();
        }

        /// <summary>삭제하면서 삭제대상 문서들에 대해 해당 외부 사용자에 대한 접근 권한을 소거한다.</summary>
        /// <param name="email">메신저 주소.</param>
        public void Remove(string email)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // The email match ignores case.
                if (string.Compare(((ExternalUser) items[i]).Email, email, true) != 0) continue;

                // Before the user is removed, its access entries are removed from every published
                // document.
                foreach (PublishDocument doc in publishList.Documents)
                {
                    doc.ExternalUserAccesses.Remove(((ExternalUser)items[i]).ID);
                }
                // After RemoveAt, i is not stepped back, so an entry right after a removed match
                // is skipped.
                items.RemoveAt(i);
            }
        }

        /// <summary>ID로 반환한다.</summary>
        /// <param name="id">id.</param>
        /// <returns>External User.</returns>
        public ExternalUser this[int id]
        {
            get
            {
                foreach (ExternalUser eu in items)
                    if (eu.ID == id)
                        return eu;
                return null;
            }
        }

        /// <summary>이메일로 반환한다.</summary>
        /// <param name="email">email.</param>
        /// <returns>External User.</returns>
        public ExternalUser this[string email]
        {
            get
            {
                foreach (ExternalUser eu in items)
                    if (string.Compare(email, eu.Email, true) == 0)
                        return eu;
                return null;
            }
        }

        /// <summary>이베리원.</summary>
        internal ExternalUser everyone;
        /// <summary>이베리원.</summary>
        public ExternalUser Everyone
        {
            get { return everyone; }
        }

        /// <summary>인덱스 기반으로 검색한다.</summary>
        /// <param name="index">인덱스.</param>
        /// <returns>External User.</returns>
        public ExternalUser GetAt(int index)
        {
            // Only the upper bound is checked; a negative index throws.
            return (index >= items.Count) ? null : (ExternalUser)items[index];
        }

        /// <summary>추가한다.</summary>
        /// <param name="email">email.</param>
        /// <returns>색인.</returns>
        public int Add(string email)
        {
            ExternalUser eu = this[email];
            if (eu == null)
            {
                // The new ID is the smallest positive ID not in use, so IDs freed by Remove are
                // reused.
                int i = 1;
                while (this[i] != null) i++;
                eu = new ExternalUser(i, email, null, null);
                items.Add(eu);       
            }
            // This returns the last index, not the index of an existing user that was found by
            // email.
            return items.Count - 1;
        }   

        /// <summary>추가한다.</summary>
        /// <param name="eu">External User.</param>
        /// <returns>색인.</returns>
        public int Add(ExternalUser eu)
        {
            // Unlike Add(string), this does not check for an existing email or ID, so duplicates
            // can be added.
            return items.Add(eu);
        }

        /// <summary>PublishList.</summary>
        private PublishList publishList;
    }

    /// <summary>ExternalUserAccess class.</summary>
    public class ExternalUserAccess
    {
        /// <summary>ID.</summary>
        public int EUID;
        /// <summary>답장.</summary>
        public string Comment;
        /// <summary>permission.</summary>
        public int Permission;

        /// <summary>생성자.</summary>
        public ExternalUserAccess() { }
        /// <summary>생성자.</summary>
        public ExternalUserAccess(int euid) { EUID = euid; }       
        /// <summary>생성자.</summary>
        public ExternalUserAccess(int permission, string comment) { Comment = comment; Permission = permission; }
        /// <summary>생성자.</summary>
        public ExternalUserAccess(int euid, int permission, string comment) { EUID = euid; Comment = comment; Permission = permission; }
    }

    /// <summary>ExternalUserAccess collection class.</summary>
    public class ExternalUserAccessCollection : Collection
    {
        /// <summary>생성자.</summary>
        internal ExternalUserAccessCollection()
        {
            Everyone = new ExternalUserAccess();
        }

        /// <summary>ID 기반 요소 반환.</summary>
        /// <param name="euId">id.</param>
        /// <returns>External User Access.</returns>
        public ExternalUserAccess this[int euId]
        {
            get
            {
                foreach (ExternalUserAccess eua in items)
                    if (eua.EUID == euId)
                        return eua;
                return null;
            }
            set
            {
                ExternalUserAccess eua = this[euId];
                if (eua == null)
                {
                    // Setting an unknown id adds the given object with its EUID set to euId.
                    value.EUID = euId;
                    Add(value);
                }
                else
                {
                    eua.Permission = value.Permission;
                    eua.Comment = value.Comment;
                }
            }
        }

        /// <summary>모든 외부 사용자에 대한 접근 권한.</summary>
        public ExternalUserAccess Everyone;

        /// <summary>인덱스 기반 요소 반환.</summary>
        /// <param name="index">인덱스.</param>
        /// <returns>External User.</returns>
        public ExternalUserAccess GetAt(int index)
        {
            return index >= items.Count ? null : (ExternalUserAccess)items[index];
        }

        /// <summary>추가한다.</summary>
        /// <param name="euId">id.</param>
        /// <returns>인덱스.</returns>
        public int Add(int euId)
        {
            return items.Add(new ExternalUserAccess(euId));
        }

        /// <summary>추가한다.</summary>
        /// <param name="eua">External User Access.</param>
        /// <returns>인덱스.</returns>
        public int Add(ExternalUserAccess eua)
        {
            return items.Add(eua);
        }

        /// <summary>삭제한다.</summary>
        /// <param name="euId">id.</param>
        public void Remove(int euId)
        {
            // Matching entries are removed in place without adjusting i, so of two adjacent
            // duplicates the second survives.
            for (int i = 0; i < items.Count; i++)
                if (((ExternalUserAccess)items[i]).EUID == euId)
                    items.RemoveAt(i);
        }
    }
}
