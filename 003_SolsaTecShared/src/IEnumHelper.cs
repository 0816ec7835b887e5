/*
 * Returns a description string for any enum value, passed as the base Enum type.
 */
using System;

namespace SolsaTec.Shared
{
    public interface IEnumHelper
    {
        string GetDescription(Enum en);
    }
}
