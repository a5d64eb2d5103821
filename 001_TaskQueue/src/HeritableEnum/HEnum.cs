/*
 * Emulates an extensible enumeration. Each instance takes an integer Value, by default one above
 * the last assigned, and registers itself in two static registries: a list holding every member in
 * creation order, and a table keyed by Value that keeps the first instance claiming each value.
 * Casts from int or string look members up in these registries and create a new member when none
 * matches, so lookups can grow the set. Equality, ordering and hashing all go through Value, not
 * the name.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace HeritableEnum
{
    public class HEnum : IComparable<HEnum>, IEquatable<HEnum>
    {
        private string Name { get; set; }

        private string TYPE { get; set; }

        private int Value
        {
            get;
            set;
        }

        /// <summary>
        /// Starts at -1 so the first auto-numbered member, None, gets 0; static initializers run in
        /// textual order, so this must stay above None.
        /// </summary>
        static int counter = -1;

        static Hashtable hashTable = new Hashtable();

        protected static List<HEnum> members = new List<HEnum>();

        public static HEnum None = new HEnum("None", "");

        protected HEnum(string name, string type)
        {
            this.Name = name;
            TYPE = type;
            this.Value = ++counter;
            members.Add(this);
            // Only the first instance with a given value enters the table; later instances with
            // that value are still added to members.
            if (!hashTable.ContainsKey(Value))
            {
                hashTable.Add(Value, this);
            }
        }

        /// <summary>
        /// The chained constructor first auto-numbers and registers this instance. Its provisional
        /// table entry is dropped only if it belongs to this instance; then the explicit value is
        /// applied and counter moves to it. E.g. value 10 after counter 3 gives this 10 and the
        /// next auto-numbered member 11.
        /// </summary>
        protected HEnum(string name, int value, string type)
            : this(name, type)
        {
            if (hashTable[this.Value] == (object)this)
                hashTable.Remove(this.Value);
            this.Value = value;
            counter = value;
            if (!hashTable.ContainsKey(Value))
            {
                hashTable.Add(Value, this);
            }
        }

        public override string ToString()
        {
            return this.Name;
        }

        public string getType()
        {
            return TYPE;
        }



        public static explicit operator HEnum(int i)
        {
            if (hashTable.ContainsKey(i))
                return (HEnum)hashTable[i];
            return new HEnum(i.ToString(), i, "");
        }

        public static explicit operator int(HEnum e)
        {
            return e.Value;
        }

        public static explicit operator HEnum(string name)
        {
            foreach (HEnum member in members)
            {
                // Case-insensitive name match; the first member in creation order wins.
                if (member.Name.ToLower().Equals(name.ToLower()))
                    return member;
            }
            // counter + 1 equals the number the chained constructor assigns anyway, so an unknown
            // name after counter 4 becomes a new member with value 5.
            return new HEnum(name, counter + 1, "");
        }

        public static explicit operator string(HEnum e)
        {
            return e.Name;
        }

        public static void ForEach(Action<HEnum> action)
        {
            foreach (HEnum member in members)
            {
                action(member);
            }
        }

        public int CompareTo(HEnum other)
        {
            return this.Value.CompareTo(other.Value);
        }

        public bool Equals(HEnum other)
        {
            return !ReferenceEquals(other, null) && this.Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is HEnum)) return false;
            return this.Value.Equals(((HEnum)obj).Value);
        }

        /// <summary>
        /// Hashes through the instance registered for this Value; when that instance carries a
        /// different name, its hash is returned so that equal-valued instances share it.
        /// </summary>
        public override int GetHashCode()
        {
            HEnum e = (HEnum)hashTable[this.Value];
            if (e.Name == this.Name)
                return base.GetHashCode();
            return e.GetHashCode();
        }

        public static bool operator !=(HEnum e1, HEnum e2)
        {
            if (ReferenceEquals(e1, null) || ReferenceEquals(e2, null))
                return !ReferenceEquals(e1, e2);
            return !e1.Value.Equals(e2.Value);
        }

        public static bool operator <(HEnum e1, HEnum e2)
        {
            return e1.Value < e2.Value;
        }

        public static bool operator <=(HEnum e1, HEnum e2)
        {
            return e1.Value <= e2.Value;
        }

        public static bool operator ==(HEnum e1, HEnum e2)
        {
            // Two null references are equal and null never equals a member; otherwise Value
            // decides.
            if (ReferenceEquals(e1, null) || ReferenceEquals(e2, null))
                return ReferenceEquals(e1, e2);
            return e1.Value.Equals(e2.Value);
        }

        public static bool operator >(HEnum e1, HEnum e2)
        {
            return e1.Value > e2.Value;
        }

        public static bool operator >=(HEnum e1, HEnum e2)
        {
            return e1.Value >= e2.Value;
        }



    }
}
