/*
 * Abstract base for identifiers: it stores an id and a change key in internal fields that assembly
 * code reads directly; only ChangeKey is public here.
 */
namespace Independentsoft.Exchange
{
	public abstract class Id
	{
		internal string id;
		internal string changeKey;

        public string ChangeKey 
        {
            get { return changeKey; }
            set { changeKey = value; }
        }    

        protected Id()
        {
        }
	}
}
