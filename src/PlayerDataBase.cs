/*
 * Serializable base for player data with an overridable type name and a primary value of zero.
 */
using System;
using ZENMERO.Json;


[Serializable]
public class PlayerDataBase : JsonBase
{
    public PlayerDataBase ()
    {}

    #region overridables
        public virtual string classname{
            // Gives the runtime subclass's type name, not PlayerDataBase's.
            get{ return this.GetType() + "";}
        }
        public virtual int Primary(){return 0;}
    #endregion

}
