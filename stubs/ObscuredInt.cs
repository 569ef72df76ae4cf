// Small working replacement for Code Stage's Anti-Cheat Toolkit ObscuredInt: the int is kept XORed with a random per-value key.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Unlike the toolkit's ObscuredInt, this keeps no fake value and never reports to a cheating
    /// detector: the int is only XOR-hidden.
    /// </summary>
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private readonly int key;
        private readonly int hiddenValue;

        private ObscuredInt(int value)
        {
            key = Random.Shared.Next(int.MinValue, int.MaxValue);
            hiddenValue = value ^ key;
        }

        private int Value => hiddenValue ^ key;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.Value;

        public static ObscuredInt operator ++(ObscuredInt input) => new ObscuredInt(input.Value + 1);

        public bool Equals(ObscuredInt other) => Value == other.Value;
        public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
