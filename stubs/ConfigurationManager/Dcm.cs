// Stand-in for the Configuration Manager SDK's desired-configuration object model (the DesiredConfigurationManagement
// namespaces of the console's libraries): only the types and members the baseline code calls. ConsoleDcmConnection keeps
// each stored configuration item or baseline on the connection's in-memory site (see WqlConnectionManager.cs) and lists
// it there as an SMS_ConfigurationItem row, as the site's provider does.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions;
using Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules;

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement
{
    // The SMS_ConfigurationItem.CIType_ID numbers.
    public enum ConfigurationItemType
    {
        Baseline = 2,
        Setting = 3
    }

    public enum ScriptingLanguage
    {
        PowerShell
    }

    public enum ConfigurationItemSettingSourceType
    {
        Discovery
    }

    public class CustomCollection<T> : Collection<T>
    {
    }

    public interface IDcmStoreConnection
    {
        ConfigurationItem GetConfigurationItem(string authoringScopeId, string logicalName, int version);
    }

    public class ConfigurationItem
    {
        public string Name { get; set; }

        public string LogicalName { get; set; }

        public string AuthoringScopeId { get; private set; }

        public int Version { get; internal set; }

        public string ModelName => AuthoringScopeId + "/" + LogicalName;

        public virtual ConfigurationItemType Type => ConfigurationItemType.Setting;

        public ConfigurationItemSettings Settings { get; } = new ConfigurationItemSettings();

        public CustomCollection<Rule> Rules { get; } = new CustomCollection<Rule>();

        public PlatformApplicabilityConditionRule PlatformApplicabilityCondition { get; set; }

        public static ConfigurationItem CreateNew(ConsoleDcmConnection connection, ConfigurationItemType type)
        {
            ConfigurationItem item = type == ConfigurationItemType.Baseline ? new BaselineConfigurationItem() : new ConfigurationItem();
            item.AuthoringScopeId = connection.AuthoringScopeId;
            item.LogicalName = type + "_" + Guid.NewGuid();
            return item;
        }
    }

    public class BaselineConfigurationItem : ConfigurationItem
    {
        public override ConfigurationItemType Type => ConfigurationItemType.Baseline;

        public bool ApplicableOnAllOperatingSystems { get; set; }

        public CustomCollection<ConfigurationItemReference> RequiredItems { get; } = new CustomCollection<ConfigurationItemReference>();

        public CustomCollection<ConfigurationItemReference> ConfigurationItemReferences => RequiredItems;
    }

    public class ConfigurationItemReference
    {
        public ConfigurationItemReference(string authoringScopeId, string logicalName, int version, ConfigurationItemType type)
        {
            AuthoringScopeId = authoringScopeId;
            LogicalName = logicalName;
            PackageVersion = version;
        }

        public string AuthoringScopeId { get; }

        public string LogicalName { get; }

        public int PackageVersion { get; }
    }

    public class ConfigurationItemSettings
    {
        public CustomCollection<SimpleSetting> ChildSimpleSettings { get; } = new CustomCollection<SimpleSetting>();
    }

    public abstract class SimpleSetting
    {
        public string Name { get; set; }

        public string LogicalName { get; protected set; }

        public DataType SettingDataType { get; set; }
    }

    public class ScriptSetting : SimpleSetting
    {
        public ScriptSetting(ConfigurationItem configurationItem)
        {
            LogicalName = "ScriptSetting_" + Guid.NewGuid();
        }

        public ScriptDefinition DiscoveryScript { get; set; }
    }

    public class ScriptDefinition
    {
        public ScriptingLanguage ScriptLanguage { get; set; }

        public string Script { get; set; }
    }
}

namespace Microsoft.ConfigurationManagement.DesiredConfigurationManagement.ExpressionOperators
{
    public enum ExpressionOperator
    {
        IsEquals,
        OneOf
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Expressions
{
    public enum DataType
    {
        String
    }

    public abstract class ExpressionBase
    {
    }

    public class ConstantValue : ExpressionBase
    {
        public ConstantValue(string value, DataType dataType)
        {
        }
    }

    public class SettingReference : ExpressionBase
    {
        public SettingReference(string authoringScopeId, string logicalName, int version, string settingLogicalName,
            DataType dataType, ConfigurationItemSettingSourceType sourceType, bool isPerUser)
        {
        }
    }

    public class Expression : ExpressionBase
    {
        public Expression(ExpressionOperator expressionOperator, CustomCollection<ExpressionBase> operands)
        {
        }
    }

    public class RuleExpression
    {
        public RuleExpression(string ruleId)
        {
        }
    }

    public class OperatingSystemExpression : ExpressionBase
    {
        public OperatingSystemExpression(ExpressionOperator expressionOperator, CustomCollection<RuleExpression> operands)
        {
        }
    }
}

namespace Microsoft.SystemsManagementServer.DesiredConfigurationManagement.Rules
{
    public enum NoncomplianceSeverity
    {
        Warning
    }

    public class Annotation
    {
        public Annotation(string displayName, string description, string category, string helpText)
        {
        }
    }

    public class Rule
    {
        public Rule(string id, NoncomplianceSeverity severity, Annotation annotation, ExpressionBase expression)
        {
        }

        public string Name { get; set; }

        public bool MarkRuleNonCompliantWhenSettingIsMissing { get; set; }
    }

    public class PlatformApplicabilityConditionRule
    {
        public PlatformApplicabilityConditionRule(ExpressionBase expression)
        {
        }
    }
}

namespace Microsoft.ConfigurationManagement.AdminConsole.DesiredConfigurationManagement
{
    public class ConsoleDcmConnection : IDcmStoreConnection
    {
        private readonly WqlConnectionManager _connection;

        // A null scope is the site's own authoring scope.
        public ConsoleDcmConnection(WqlConnectionManager connection, string authoringScopeId)
        {
            _connection = connection;
            AuthoringScopeId = authoringScopeId ?? connection.Connected().AuthoringScopeId;
        }

        internal string AuthoringScopeId { get; }

        public void StoreNewItem(ConfigurationItem item)
        {
            var items = _connection.Connected().ConfigurationItems;
            lock (items)
            {
                item.Version++;
                items[item.ModelName] = item;
            }
            IResultObject row = _connection.QueryProcessor.ExecuteQuery("SELECT * FROM SMS_ConfigurationItem WHERE CI_UniqueID = '" + item.ModelName + "'")
                .Cast<IResultObject>().FirstOrDefault() ?? _connection.CreateInstance("SMS_ConfigurationItem");
            row["CI_UniqueID"].StringValue = item.ModelName;
            row["ModelName"].StringValue = item.ModelName;
            row["CIVersion"].IntegerValue = item.Version;
            row["CIType_ID"].IntegerValue = (int)item.Type;
            row["LocalizedDisplayName"].StringValue = item.Name;
            row.Put();
        }

        // The stored item itself, whatever the version asked for.
        public ConfigurationItem GetConfigurationItem(string authoringScopeId, string logicalName, int version)
        {
            var items = _connection.Connected().ConfigurationItems;
            lock (items)
            {
                ConfigurationItem item;
                if (!items.TryGetValue(authoringScopeId + "/" + logicalName, out item))
                {
                    throw new SmsException("Not found", "No configuration item " + authoringScopeId + "/" + logicalName);
                }
                return item;
            }
        }
    }
}
