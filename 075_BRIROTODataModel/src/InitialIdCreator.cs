/*
 * Loads InitialIdCreator implementations from a fixed shared folder on first use and keys them by
 * their primary connection type. Lookups hand out the result of CloneWithoutData rather than the
 * cached instances. Each public lookup takes s_lockObject before reading AllIdCreators_Unlocked,
 * which does no locking of its own. Preferred connection types are answered by
 * CommonDataFolderLevel, not by this cache.
 */
using BRIROTO.BasicObjects;
using ElnoVan;
using System;
using System.Collections.Generic;
using log4net;
using BRIROTO.DataModel.ConfigXml;

namespace BRIROTO.DataModel {
  public abstract class InitialIdCreator {
    public abstract Guid PrimaryConnectionType { get; }

    public abstract ResponseMessage<ModuleId> CreateSampleId();
    protected internal abstract InitialIdCreator CloneWithoutData();

    private static ILog logger = LogManager.GetLogger(typeof(DatabaseSearcher));
    static Dictionary<Guid, InitialIdCreator> s_allIdCreators = null;
    static object s_lockObject = new object();

    protected InitialIdCreator() { }

    /// <summary>
    /// Fills the cache on the first read only. Read it only while holding s_lockObject, or two
    /// threads could both build the dictionary.
    /// </summary>
    private static Dictionary<Guid, InitialIdCreator> AllIdCreators_Unlocked {
      get {
        if (s_allIdCreators == null) {
          string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\MELVIZA\Bin\InitConnection\";
          var allObjs = BasicFactory.GetAllObjects<InitialIdCreator>(folder);
          s_allIdCreators = new Dictionary<Guid, InitialIdCreator>();
          foreach (var idC in allObjs) {
            // When two creators share a connection type, the one met first stays and the later one
            // is only logged.
            if (s_allIdCreators.ContainsKey(idC.PrimaryConnectionType)) {
              if (logger.IsErrorEnabled) {
                logger.Error("2 InitialIdCreator classes support the same Connection Type!");
              }
            }
            else {
              s_allIdCreators.Add(idC.PrimaryConnectionType, idC);
            }
          }
        }
        return s_allIdCreators;
      }
    }

    public static ResponseMessage<List<Guid>> GetPreferredConnectionTypes(ModuleId id) {
      return CommonDataFolderLevel.GetPreferredConnectionTypes(id);
    }

    public static List<TCreator> GetAllInitialIdCreators<TCreator>() where TCreator : class {
      lock (s_lockObject) {
        var retval = new List<TCreator>();
        foreach (var allIdC in AllIdCreators_Unlocked.Values) {
          if (allIdC is TCreator)
            retval.Add(allIdC.CloneWithoutData() as TCreator);
        }
        return retval;
      }
    }
    public static List<TCreator> GetAllInitialIdCreators<TCreator>(IEnumerable<Guid> connectionTypes) where TCreator : class {
      lock (s_lockObject) {
        var retval = new List<TCreator>();
        var allIdCs = AllIdCreators_Unlocked;
        // Results follow the order of connectionTypes. Unknown types and creators that are not
        // TCreator are skipped, and a type repeated in the input gives repeated clones.
        foreach (Guid g in connectionTypes) {
          InitialIdCreator temp;
          if (allIdCs.TryGetValue(g, out temp) && temp is TCreator) {
            retval.Add(temp.CloneWithoutData() as TCreator);
          }
        }
        return retval;
      }
    }
    public static TCreator GetInitialIdCreator<TCreator>(Guid connectionType) where TCreator : class {
      lock (s_lockObject) {
        InitialIdCreator temp;
        if (!AllIdCreators_Unlocked.TryGetValue(connectionType, out temp))
          return default(TCreator);
        return temp.CloneWithoutData() as TCreator;
      }
    }
  }
}
