namespace SolsaTec.Shared
{
    /// <summary>
    /// Base of the smart enums: a value and the name shown for it.
    /// </summary>
    public abstract class Enumeration
    {
        public int Value { get; }
        public string DisplayName { get; }

        protected Enumeration(int value, string displayName)
        {
            Value = value;
            DisplayName = displayName;
        }

        public override string ToString() => DisplayName;

        public override bool Equals(object obj) => obj is Enumeration other && other.GetType() == GetType() && other.Value == Value;

        public override int GetHashCode() => Value.GetHashCode();
    }
}
