/*
 * Base of master records; each subclass supplies Primary, the key MasterData stores the record
 * under.
 */
using System;

[Serializable]
public abstract class BasicMasterData : JsonBase
{
    public BasicMasterData()
    {
    }
    public virtual String classname
    {
        get { return this.GetType().ToString(); }
    }

    public abstract int Primary();
}
