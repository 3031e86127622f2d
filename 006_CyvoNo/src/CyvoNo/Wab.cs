namespace CyvoNo {
    public class Wab
    {
        /// <summary>
        /// Holds no state; construction performs no registry access or library loading.
        /// </summary>
        public Wab()
        {
        }
    }
}
