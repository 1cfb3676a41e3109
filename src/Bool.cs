/*
 * Mutable reference box for a bool, false on creation; holders of one instance share it.
 */
namespace FishHunter { 
    public class Bool
    {
        private bool val;

        public Bool()
        {
            val = false;
        }

        public bool Value
        {
            get { return val; }
            set { val = value; }
        }
    }
}
