/*
 * Pairs one stock item with a single joint as an immutable value, for lists of items that fit
 * together and the joint each pairing allows. Equality compares item and joint with their ==
 * operators, and the explicit conversions unwrap either part.
 */
using System;

namespace QuareTro
{
    /// <summary>
    /// Struct holding a <see cref="StockTube"/> compatible with other <see cref="StockItem"/> and the <see cref="Joint"/> admissible.
    /// </summary>
    [Serializable]
    public struct JointedItem<T> : IEquatable<JointedItem<T>>
    where T : StockItem
    {
        public T Item { get; }
        public Joint Joint { get; }

        public JointedItem(T stockItem, Joint joint)
        {
            Item = stockItem;
            Joint = joint;
        }

        /// <summary>
        /// A default-constructed value has both parts null, so HasItem and HasJoint are both false.
        /// </summary>
        public bool HasItem => Item != null;

        public bool HasJoint => Joint != null;

        public bool Equals(JointedItem<T> that) => Item == that.Item && Joint == that.Joint;
        public override bool Equals(object obj) => obj is JointedItem<T> that && Item == that.Item && Joint == that.Joint;
        public override string ToString() => $"{(Item != null ? Item.ToString() + " - " : "null ")}{(Joint != null ? Joint.ToString() + " - " : "null")}";
        /// <summary>
        /// The tuple hash accepts null parts, so a default value hashes without throwing.
        /// </summary>
        public override int GetHashCode() => (Item, Joint).GetHashCode();

        public static explicit operator T(JointedItem<T> value) => value.Item;
        public static explicit operator Joint(JointedItem<T> value) => value.Joint;
        public static bool operator ==(JointedItem<T> v1, JointedItem<T> v2) => v1.Equals(v2);
        public static bool operator !=(JointedItem<T> v1, JointedItem<T> v2) => !v1.Equals(v2);
    }
}
