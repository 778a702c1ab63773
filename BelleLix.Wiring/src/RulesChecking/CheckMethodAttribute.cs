using System;

namespace BelleLix.Wiring.RulesChecking
{
    /// <summary>
    /// Marks a method of a RulesChecker that Check runs: one argument of the checked type, bool result.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CheckMethodAttribute : Attribute
    {
    }
}
