/*
 * Key-not-found error that also carries the missing record id and the record type that was looked
 * up.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MasterNotFoundException : KeyNotFoundException
{
    public int id;
    public Type type;
    public MasterNotFoundException(string msg, int id, Type type) : base(msg)
    {
        this.id = id;
        this.type = type;
    }
}
