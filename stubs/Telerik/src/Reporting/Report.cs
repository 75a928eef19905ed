// Stand-in for the commercial reporting engine of the Telerik.Reporting namespace: a report is its
// name and the object data sources it holds; ReportProcessor renders their rows.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Telerik.Reporting
{
    /// <summary>
    /// A report. Its data is every <see cref="ObjectDataSource"/> held in a field of the report, in
    /// declaration order, and then <see cref="DataSource"/> if that is not one of them.
    /// </summary>
    public class Report
    {
        public string DocumentName { get; set; }

        public object DataSource { get; set; }
    }

    /// <summary>
    /// The source a report is rendered from.
    /// </summary>
    public abstract class ReportSource
    {
    }

    /// <summary>
    /// A report source that holds a report instance.
    /// </summary>
    public class InstanceReportSource : ReportSource
    {
        public Report ReportDocument { get; set; }
    }

    /// <summary>
    /// Data got by calling the method <see cref="DataMember"/> of <see cref="DataSource"/> (a type,
    /// created for the call, or an instance) with <see cref="Parameters"/>, matched by name.
    /// Without a DataMember, DataSource is the data itself.
    /// </summary>
    public class ObjectDataSource
    {
        public object DataSource { get; set; }

        public string DataMember { get; set; }

        public ObjectDataSourceParameterCollection Parameters { get; } = new ObjectDataSourceParameterCollection();

        internal object GetData()
        {
            if (string.IsNullOrEmpty(DataMember)) return DataSource;

            var type = DataSource as Type ?? DataSource.GetType();
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .First(m => m.Name == DataMember && m.GetParameters().Length == Parameters.Count);
            var target = method.IsStatic ? null : DataSource is Type ? Activator.CreateInstance(type, true) : DataSource;
            var args = method.GetParameters()
                .Select((p, i) => (Parameters.FirstOrDefault(q => q.Name == p.Name) ?? Parameters[i]).Value)
                .ToArray();
            return method.Invoke(target, args);
        }
    }

    /// <summary>
    /// A named, typed argument of an <see cref="ObjectDataSource"/> method.
    /// </summary>
    public class ObjectDataSourceParameter
    {
        public ObjectDataSourceParameter()
        {
        }

        public ObjectDataSourceParameter(string name, Type type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }

        public string Name { get; set; }

        public Type Type { get; set; }

        public object Value { get; set; }
    }

    public class ObjectDataSourceParameterCollection : Collection<ObjectDataSourceParameter>
    {
        public void Add(string name, Type type, object value)
        {
            Add(new ObjectDataSourceParameter(name, type, value));
        }
    }
}
