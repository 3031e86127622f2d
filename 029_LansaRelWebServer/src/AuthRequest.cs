/*
 * Base for authentication challenges that subclasses render through ToString; the realm is copied
 * from Server.Realm when the object is constructed.
 */
namespace LansaRel.WebServer
{
	public abstract class AuthRequest
	{
		protected bool isStale = false;
		protected AuthRequest()
		{}

		public abstract override string ToString();

		public bool IsStale
		{
			get { return isStale; }
			set { isStale = value; }
		}

		protected string realm = Server.Realm;
		public string Realm
		{
			get { return realm; }
		}
	}
}
