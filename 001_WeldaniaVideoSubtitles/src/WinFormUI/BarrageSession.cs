/*
 * Declares barrage add and load as virtual methods that throw NotImplementedException here. The
 * static Instance is a WebBarrageSession, so calls through Instance reach that subclass's web
 * implementation.
 */
using System;
using Weldania.Video.Subtitles.Serialize;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Weldania.Extractor;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class BarrageSession : BaseSession
    {

        

        public virtual bool Add(String videoHash, BarrageData data) {
            throw new NotImplementedException();
        }


        public virtual BarrageSet Load(string videoHash) {
            throw new NotImplementedException();
        }

        public BarrageSession() { 
        }

        public static BarrageSession Instance = new WebBarrageSession();
    }
}
