/*
 * Serialized asset of named skits, each a label with an ordered array of commands, where every
 * command is a name plus string arguments.
 */
using UnityEngine;

public class SkitData : ScriptableObject {    
    [System.Serializable]
    public class Command
    {
        public string       command;
        public string[]     args;

        public Command()
        {
            command = string.Empty;
            args = null;
        }
    }


    [System.Serializable]
    public class Skit
    {
        public string       label;
        public Command[]    commands;
    }
    
    public Skit[] skitArr;
}
