// Stand-in for Windows Workflow Foundation 3 (System.Workflow.ComponentModel.Compiler): properties an activity declares at design time.
using System;

namespace System.Workflow.ComponentModel.Compiler
{
    [Flags]
    public enum AccessTypes
    {
        Read = 1,
        Write = 2,
        ReadWrite = Read | Write
    }

    /// <summary>
    /// Implemented by an activity whose properties are only known at design time.
    /// </summary>
    public interface IDynamicPropertyTypeProvider
    {
        Type GetPropertyType(IServiceProvider serviceProvider, string propertyName);

        AccessTypes GetAccessType(IServiceProvider serviceProvider, string propertyName);
    }
}
