/*
 * Event data for asking which transfer strategy to use for a data type and its names; Strategy
 * defaults to 1, strings start empty, and DataNames is left null.
 */
using System;
using System.Collections.Generic;

namespace DeviceService
{
    public class AskForTransferStrategyArgs : EventArgs
    {
        public int Strategy;

        public string Datatype;

        public List<string> DataNames;

        public string DataName;

        public bool StrategyIsForAll;

        public AskForTransferStrategyArgs()
        {
            this.Strategy = 1;
            this.Datatype = "";
            this.DataName = "";
            this.StrategyIsForAll = false;
        }
    }
}
