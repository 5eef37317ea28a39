// Stand-in for the Configuration Manager SDK's management provider types (Microsoft.ConfigurationManagement.ManagementProvider),
// which ship only with the Configuration Manager console: only the members the programs call. The objects work on the
// in-memory site of WqlConnectionManager.cs; see there.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    // The SMS_Collection.CollectionType numbers.
    public enum CollectionType
    {
        User = 1,
        Device = 2
    }

    public class SmsException : Exception
    {
        private readonly string _details;

        public SmsException(string message, string details) : base(message)
        {
            _details = details;
        }

        public string Details
        {
            get { return _details ?? ""; }
        }
    }

    public class SmsNamedValuesDictionary : Dictionary<string, object>
    {
    }

    public interface IQueryPropertyItem
    {
        string StringValue { get; set; }
        int IntegerValue { get; set; }
        bool BooleanValue { get; set; }
        DateTime DateTimeValue { get; set; }
        int[] IntegerArrayValue { get; set; }
        object ObjectValue { get; }
    }

    public interface IResultObject : IEnumerable
    {
        IQueryPropertyItem this[string name] { get; }

        IResultObject Properties { get; }

        void Get();

        void Put();

        void Delete();

        List<IResultObject> GetArrayItems(string name);

        void SetArrayItems(string name, List<IResultObject> items);

        IResultObject GetSingleItem(string name);

        void SetSingleItem(string name, IResultObject item);

        IResultObject ExecuteMethod(string methodName, Dictionary<string, object> inParameters);
    }

    public abstract class QueryProcessorBase
    {
        public abstract IResultObject ExecuteQuery(string query);
    }
}
