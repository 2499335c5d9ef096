// Stand-in for UnityEngine (Unity engine): UnityEngine.Assertions.Assert.
// A failing check throws AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage)
            : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value, string message = null) where T : class { if (!IsNullValue(value)) Fail("Value was not Null", message); }
        public static void IsNotNull<T>(T value, string message = null) where T : class { if (IsNullValue(value)) Fail("Value was Null", message); }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
        }

        public static void AreNotEqual<T>(T expected, T actual, string message = null)
        {
            if (EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
        }

        // A destroyed engine object counts as null, as with its == operator.
        static bool IsNullValue(object value) => value == null || (value is Object o && o == null);

        static void Fail(string message, string userMessage) => throw new AssertionException("Assertion failure. " + message, userMessage);
    }
}
