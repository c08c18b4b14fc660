/*
 * Defines the stage asset as a list of stage entries, each pairing a phase with its road and post
 * data, plus cloning that yields a copy with its own phase and lists.
 */
using System.Collections.Generic;
using UnityEngine;
using R = UnityGame.App.Game.RoadData;
using P = UnityGame.App.Game.PostData;
using D = UnityGame.App.Game.Define;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "Skeleton/Stage")]
    public class DataStage : DataBase
    {
        public List<StageData> Stage;
    }

    [System.Serializable]
    public class StageData : System.ICloneable
    {
        public PhaseData Phase;
        public List<R> RoadDataList;
        public List<P> PostDataList;

        public object Clone() => MemberwiseClone();

        public StageData DeepCopy()
        {
            // MemberwiseClone is shallow, so the phase and both lists are replaced below; each
            // road and post is copied by its own Clone.
            var obj = (StageData) Clone();
            obj.Phase = (PhaseData) Phase.Clone();
            obj.RoadDataList = new List<R>();
            RoadDataList.ForEach(x => obj.RoadDataList.Add((R)x.Clone()));
            obj.PostDataList = new List<P>();
            // A null PostDataList becomes an empty list, whereas RoadDataList must not be null.
            PostDataList?.ForEach(x => obj.PostDataList.Add((P)x.Clone()));
            return obj;
        }
    }
    
    [System.Serializable]
    public class PhaseData : System.ICloneable
    {
        public D.Phase Phase;
        public string String;
        public int ID;
        

        public object Clone() => MemberwiseClone();

        public override bool Equals(object obj)
        {
            var data = obj as PhaseData;
            if (data == null)
                return false;
            // Two instances are equal when phase, string and ID all match, whatever their
            // references.
            return data.Phase == Phase && data.String == String && data.ID == ID;
        }

        public override int GetHashCode() => base.GetHashCode();
    }
}
