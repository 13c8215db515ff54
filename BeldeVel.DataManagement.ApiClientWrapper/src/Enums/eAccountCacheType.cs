/*
 * Account cache kinds as single-bit flags from 1 to 64, combined by OR, so Tyre | BrakeSet is 9.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace BeldeVel.DataManagement.ApiClientWrapper.Enums
{
    /// <summary>
    /// No member is 0, so an empty set is 0 and ToString prints "0".
    /// </summary>
    [Flags]
    public enum eAccountCacheType
    {
        Tyre = 0b0001, //1
        BrakeDisc = 0b0010, //2
        BrakePad = 0b0100, //4
        BrakeSet = 0b1000, //8
        IssueListIssue = 0b0001_0000, //16
        AssemblyIteration = 0b0010_0000,  //32
        NamedAssembly = 0b0100_0000 //64
    }
}
