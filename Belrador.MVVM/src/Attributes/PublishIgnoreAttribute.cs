/*
 * Declares a marker attribute with no data, allowed on fields, properties, parameters and return
 * values.
 */
using System;

namespace Belrador.MVVM.Attributes
{
    [AttributeUsage(
        AttributeTargets.Field
        | AttributeTargets.Property
        | AttributeTargets.Parameter
        | AttributeTargets.ReturnValue)]
    public class PublishIgnoreAttribute : Attribute
    { }
}
