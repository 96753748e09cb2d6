/*
 * Holds a list of integer identifiers in the Id1 property.
 */
using System.Collections.Generic;

public class IDStore
{
    public List<int> Id1 { get; set; }
}
