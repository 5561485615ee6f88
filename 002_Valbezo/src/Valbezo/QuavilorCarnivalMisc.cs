/*
 * Read-only data holders for a prize and an activity as handed to game code. The constructors and
 * setters are internal, so only the drivers create or change them.
 */
using UnityEngine;

namespace Valbezo
{
    //---------------------------------
    // QuavilorCarnivalPrize
    //---------------------------------
    public class QuavilorCarnivalPrize 
    {       
        /// <summary>
        /// Optional fields default to empty strings, matching how the Android driver fills in
        /// missing JSON fields.
        /// </summary>
        internal QuavilorCarnivalPrize(string id, string name="", string desc="", string date="", string message="")
        {            
            this.id      = id;
            this.name    = name;
            this.desc    = desc;
            this.date    = date;
            this.message = message;
        }
        
        public string id { get; internal set; }
        public string name { get; internal set; }
        public string desc { get; internal set; }
        public string date { get; internal set; }
        public string message { get; internal set; }
    }
    
    //---------------------------------
    // QuavilorCarnivalActivity
    //---------------------------------
    public class QuavilorCarnivalActivity 
    {       
        internal QuavilorCarnivalActivity(string id, string message="")
        {            
            this.id      = id;
            this.message = message;
        }
        
        public string id { get; internal set; }
        public string message { get; internal set; }
        
        public override string ToString()
        {
            // Used in driver log output. For example, id hard with an empty message prints
            // "Activity. Id = hard. Message = ".
            return "Activity. Id = " + id + ". Message = " + message;
        }
    }
}
