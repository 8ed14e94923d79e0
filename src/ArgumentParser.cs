using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace DortaVik {
    /// <summary>
    /// Splits command-line tokens into name/value pairs. The first occurrence of a name wins, and
    /// later duplicates are ignored.
    /// </summary>
    public class ArgumentParser {
      private StringDictionary Parameters;

      public ArgumentParser(string[] Args) {
        Parameters = new StringDictionary();
        // The split is capped at three parts, so later '=' or ':' stay in the value:
        // /param3:"Test-:-work" yields Test-:-work.
        Regex Spliter = new Regex(@"^-{1,2}|^/|=|:",RegexOptions.IgnoreCase|RegexOptions.Compiled);
        Regex Remover = new Regex(@"^['""]?(.*?)['""]?$",RegexOptions.IgnoreCase|RegexOptions.Compiled);
        string Param = null;
        string[] Parts;

        // Valid parameters forms:
        // {-,/,--}param{ ,=,:}((",')value(",'))
        // Examples: 
        // -param1 value1 --param2 /param3:"Test-:-work" 
        //   /param4=happy -param5 '--=nice=--'
        foreach(string Txt in Args) {
          // One part means a plain value, two means a bare -name, and three means -name=value. A
          // space-separated value that starts with '-' or '/', or contains '=' or ':', is not read
          // as a value.
          Parts = Spliter.Split(Txt,3);
          switch (Parts.Length) {
            // Found a value (for the last parameter
            // found (space separator))
            case 1: 
              if(Param != null) {
                if (!Parameters.ContainsKey(Param)) {
                  Parts[0] = Remover.Replace(Parts[0], "$1");
                  Parameters.Add(Param, Parts[0]);
                }
                Param=null;
              }
              // else Error: no parameter waiting for a value (skipped)
              break;
              // Found just a parameter
            case 2: 
              // The last parameter is still waiting. 
              // With no value, set it to true.
              if(Param != null) {
                if (!Parameters.ContainsKey(Param)) 
                  Parameters.Add(Param, "true");
              }
              Param=Parts[1];
              break;
              // Parameter with value (may be empty with quotes)
            case 3: 
              // Remeber the last parameter
              // With no value, set it true.
              if(Param != null){
                if (!Parameters.ContainsKey(Param)) 
                  Parameters.Add(Param, "true");
              }
              Param=Parts[1];
              // Remove possible quotes and set the value
              if (!Parameters.ContainsKey(Param)) {
                Parts[2] = Remover.Replace(Parts[2], "$1");
                Parameters.Add(Param, Parts[2]);
              }
              Param=null;
              break;
          }
        }
        // In case a parameter is still waiting
        if (Param != null) {
          if (!Parameters.ContainsKey(Param))
            Parameters.Add(Param, "true");
        }
      }

      /// <summary>
      /// Returns null for a name that was never given. StringDictionary matches names
      /// case-insensitively.
      /// </summary>
      public string this [string Param] {
        get { 
          return (Parameters[Param]);
        }
      }
    }
}
