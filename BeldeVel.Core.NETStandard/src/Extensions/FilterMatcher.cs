/*
 * Describes a filter rule as a state plus an optional predicate. AcceptAll and RejectAll ignore
 * the predicate, while the Filter state set by the predicate constructors tests each item with it.
 * Properties names the item properties whose changes can alter the result, and the state-only and
 * predicate-only constructors start it empty.
 */
using System;
using System.Collections.Generic;
using BeldeVel.Core.NETStandard.Enums;

namespace BeldeVel.Core.NETStandard.Extensions;


public class FilterMatcher<ListItemType>
{
    
    public FilterMatcher(eFilterState state)
    {
        Properties = new List<string>();
        FilterState = state;
    }
    
    public FilterMatcher(Func<ListItemType,bool> filterFunction, List<string> properties)
    {
        FilterFunction = filterFunction;
        Properties = properties;
        FilterState = eFilterState.Filter;
    }
    
    public FilterMatcher(Func<ListItemType,bool> filterFunction, string property)
    {
        FilterFunction = filterFunction;
        Properties = [property];
        FilterState = eFilterState.Filter;
    }
    
    
    public FilterMatcher(Func<ListItemType,bool> filterFunction)
    {
        FilterFunction = filterFunction;
        Properties = new List<string>();
        FilterState = eFilterState.Filter;
    }

    public eFilterState FilterState
    {
        get;set;
    }
    
    public Func<ListItemType,bool> FilterFunction
    {
        get;set;
    }

    public List<string> Properties
    {
        get;set;
    }
}
