/*
 * Decides whether two objects of a reference type are the same item by comparing one string
 * property found by reflection, for use wherever an IEqualityComparer<T> is accepted, such as LINQ
 * set operations. Equals and GetHashCode pick the key the same way: they try properties named
 * exactly "id", then "name", then "displayname", then "identity". Because of that shared order,
 * items that Equals calls equal also get the same hash.
 */
using Microsoft.Graph.Models;
using ObjectsComparer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Office365Checker
{
    public class GenericEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        public bool Equals(T x, T y)
        {
            // Two nulls are equal, but one null against a non-null object is not.
            if (x == null || y == null) return x == y;
            var properties = typeof(T).GetProperties();

            // Name matching is case-sensitive, so a property called "Id" or "DisplayName" is not
            // picked. Only the first of the four names that is present is compared.
            var idProperty = properties.SingleOrDefault(p => p.Name == "id");
            if (idProperty != null)
            {
                var xValue = idProperty.GetValue(x) as string;
                var yValue = idProperty.GetValue(y) as string;
                return xValue == yValue;
            }
            var nameProperty = properties.SingleOrDefault(p => p.Name == "name");
            if (nameProperty != null)
            {
                return (nameProperty.GetValue(x) as string) == (nameProperty.GetValue(y) as string);
            }
            var displayNameProperty = properties.SingleOrDefault(p => p.Name == "displayname");
            if (displayNameProperty != null)
            {
                return (displayNameProperty.GetValue(x) as string) == (displayNameProperty.GetValue(y) as string);
            }
            var identityProperty = properties.SingleOrDefault(p => p.Name == "identity");
            if (identityProperty != null)
            {
                return (identityProperty.GetValue(x) as string) == (identityProperty.GetValue(y) as string);
            }
            // Reached only when T has none of the four properties.
            throw new Exception("Weder Name noch Id vorhanden!");
        }

        public int GetHashCode(T obj)
        {
            if (obj == null)
            {
                return 0;
            }
            var properties = typeof(T).GetProperties();
            var keyProperty = properties.SingleOrDefault(p => p.Name == "id")
                ?? properties.SingleOrDefault(p => p.Name == "name")
                ?? properties.SingleOrDefault(p => p.Name == "displayname")
                ?? properties.SingleOrDefault(p => p.Name == "identity");
            if (keyProperty == null)
            {
                return 0;
            }
            var value = keyProperty.GetValue(obj) as string;
            // A null key, or a type with no key property, hashes to 0.
            return value == null ? 0 : value.GetHashCode();
        }
    }

}
