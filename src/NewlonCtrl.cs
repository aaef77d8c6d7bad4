/*
 * Builds and drives a layered network of NewlonModel objects held in the shared Parameters.Newlons
 * dictionary, keyed by 1-based "layer-index" names such as "2-3". One of the setNewlons overloads
 * must run first, since it creates the neurons, records the layer sizes and fills the predecessor
 * and successor name maps that every other method reads. gakushu and keisan push one input through
 * the layers in ascending order, read the last layer and then clear every neuron. gakushu also
 * walks backward from each output neuron, splitting the teacher value over predecessors, and
 * records traces and an average score. outputGakushuKekka writes each neuron's connection values
 * to a text file.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public class NewlonCtrl
    {
        /// <summary>
        /// Maps each neuron name to the names of every neuron in the layer below it; input-layer
        /// neurons map to an empty list, which ends the backward walk.
        /// </summary>
        private Dictionary<string, List<string>> agoHashMap;
        /// <summary>
        /// Maps each neuron name to the names of every neuron in the layer above; last-layer
        /// neurons map to an empty list.
        /// </summary>
        private Dictionary<string, List<string>> nexHashMap;
        /// <summary>
        /// One average per gakushu call, in call order.
        /// </summary>
        private List<double> scoreList;
        /// <summary>
        /// Number of layers. Together with calcSosi it rebuilds every neuron name, so both must
        /// match the neurons in Parameters.Newlons.
        /// </summary>
        private int calcKaisou;
        private List<int> calcSosi;
        /// <summary>
        /// Last-layer outputs of each gakushu call, parallel to inputTrace.
        /// </summary>
        private List<List<double>> shoriKekkaTrace; 
        /// <summary>
        /// Stores the caller's input list object itself, not a copy.
        /// </summary>
        private List<List<double>> inputTrace; 

        public NewlonCtrl()
        {
            // Replaces the shared dictionary, so constructing another NewlonCtrl drops the neurons
            // built through an earlier instance.
            Parameters.Newlons = new Dictionary<string, NewlonModel>();
            scoreList = new List<double>();
        }

        /// <summary>
        /// レイヤーのニューロン数を設定
        /// </summary>
        /// <param name="kaisou">レイヤー数</param>
        /// <param name="kaisouSosi">各レイヤー毎のニュールン数</param>
        public void setNewlons(int kaisou, List<int> kaisouSosi)
        {
            // Every map and trace is recreated, but Parameters.Newlons is not cleared: entries are
            // replaced by name, and names beyond the new sizes stay. The kaisouSosi list itself is
            // kept, so later changes to it alter calcSosi.
            this.shoriKekkaTrace = new List<List<double>>();
            this.inputTrace = new List<List<double>>();
            this.calcKaisou = kaisou;
            this.calcSosi = kaisouSosi;
            this.scoreList = new List<double>();
            this.agoHashMap = new Dictionary<string, List<string>>();
            this.nexHashMap = new Dictionary<string, List<string>>();
            // Example: kaisou 3, kaisouSosi [2,3,1] creates 1-1, 1-2, 2-1..2-3 and 3-1; 2-2 gets
            // agos 1-1, 1-2 and nexts 3-1. kaisouSosi needs at least kaisou entries.
            for (int kei = 0; kei < kaisou; kei++)
            {
                int len = kaisouSosi[kei];
                for (int cou = 0; cou < len; cou++)
                {
                    string name = (kei+1).ToString() + "-" + (cou+1).ToString();
                    List<string> nexts = new List<string>();
                    if(kei + 1 < kaisou)
                    {
                        int nextLen = kaisouSosi[kei + 1];
                        for (int cou2 = 0; cou2 < nextLen; cou2++)
                        {
                            string nextName = (kei + 2).ToString() + "-" + (cou2 + 1).ToString();
                            nexts.Add(nextName);
                        }
                    }

                    List<string> agos = new List<string>();
                    if (kei - 1 >= 0)
                    {
                        int agoLen = kaisouSosi[kei - 1];
                        for (int cou2 = 0; cou2 < agoLen; cou2++)
                        {
                            string agoName = kei.ToString() + "-" + (cou2 + 1).ToString();
                            agos.Add(agoName);
                        }
                    }

                    NewlonModel model = new NewlonModel(nexts, name);
                    model.reset();

                    Parameters.Newlons[name] = model;
                    this.agoHashMap[name] = agos;
                    this.nexHashMap[name] = nexts;
                }
            }
        }
        /// <summary>
        /// 学習結果ニューロンを設定する（ニューロン情報から学習開始Verからは引き渡されてくる初期設定値をを渡す。）
        /// </summary>
        /// <param name="setNewlonModels">LearnningResultのset_xxxxから取得した結果</param>
        public void setNewlons(List<List<List<double>>> setNewlonModels)
        {
            // Layer kei's neuron j is named (kei+1)-(j+1), and its weight list supplies one weight
            // per successor, so the weight count sets the size of the next layer.
            this.shoriKekkaTrace = new List<List<double>>();
            this.inputTrace = new List<List<double>>();

            this.scoreList = new List<double>();
            this.agoHashMap = new Dictionary<string, List<string>>();
            this.nexHashMap = new Dictionary<string, List<string>>();

            List<int> tempSosi = new List<int>();

            for (int kei = 0; kei < setNewlonModels.Count; kei++)
            {
                List<List<double>> listWeight = setNewlonModels[kei];

                tempSosi.Add(listWeight.Count);

                for (int cou = 0; cou < listWeight.Count; cou++)
                {
                    string name = (kei + 1).ToString() + "-" + (cou + 1).ToString();

                    List<double> weight = listWeight[cou];

                    List<string> nexts = new List<string>();
                    List<double> nowList = new List<double>();

                    for (int kei2 = 0; kei2 < weight.Count; kei2++)
                    {
                        nowList.Add(weight[kei2]);
                        string nextName = (kei + 2).ToString() + "-" + (kei2 + 1).ToString();
                        nexts.Add(nextName);
                    }

                    List<string> agos = new List<string>();
                    if (kei - 1 >= 0)
                    {
                        List<List<double>> listAgoWeight = setNewlonModels[kei - 1];
                        for (int cou2 = 0; cou2 < listAgoWeight.Count; cou2++)
                        {
                            string agoName = kei.ToString() + "-" + (cou2 + 1).ToString();
                            agos.Add(agoName);
                        }
                    }

                    NewlonModel model = new NewlonModel(nexts, name);
                    model.reset(nowList);

                    Parameters.Newlons[name] = model;
                    this.agoHashMap[name] = agos;
                    this.nexHashMap[name] = nexts;
                }
            }

            // The extra last layer has no weights in the input; its size is the weight count of
            // the first neuron of the last given layer. Example: [[[.1,.2],[.3,.4]]] creates 1-1
            // and 1-2, each linked to 2-1 and 2-2, and sets calcKaisou 2 and calcSosi [2,2].
            List<double> outputList = setNewlonModels[setNewlonModels.Count - 1][0];
            tempSosi.Add(outputList.Count);

            for (int cou = 0; cou < outputList.Count; cou++)
            {
                string name = (setNewlonModels.Count + 1).ToString() + "-" + (cou + 1).ToString();

                List<string> nexs = new List<string>();
                List<double> nowList = new List<double>();

                List<string> agos = new List<string>();
                if (setNewlonModels.Count - 1 >= 0)
                {
                    List<List<double>> listAgoWeight = setNewlonModels[setNewlonModels.Count - 1];
                    for (int cou2 = 0; cou2 < listAgoWeight.Count; cou2++)
                    {
                        string agoName = setNewlonModels.Count.ToString() + "-" + (cou2 + 1).ToString();
                        agos.Add(agoName);
                    }
                }

                // Output neurons get no successors and an empty weight list.
                NewlonModel model = new NewlonModel(nexs, name);
                model.reset(nowList);
                Parameters.Newlons[name] = model;
                this.agoHashMap[name] = agos;
                this.nexHashMap[name] = nexs;
            }

            calcKaisou = setNewlonModels.Count + 1;
            calcSosi = tempSosi;
        }

        /// <summary>
        /// 入力した内容に応じて学習を進める
        /// </summary>
        /// <param name="firstParam">入力情報</param>
        /// <param name="kyosiParam">教師情報</param>
        public void gakushu(List<double> firstParam, List<double> kyosiParam)
        {
            List<double> shoriKekka = new List<double>();

            // Layers are visited in ascending order, so each layer fires only after all layers
            // below it. Only layer 1 takes input values, one per neuron, so firstParam needs at
            // least calcSosi[0] entries.
            for (int nowKaisou = 0; nowKaisou < this.calcKaisou; nowKaisou++)
            {
                int len = this.calcSosi[nowKaisou];
                for (int nowCou = 0; nowCou < len; nowCou++)
                {
                    string name = (nowKaisou + 1).ToString() + "-" + (nowCou + 1).ToString();
                    NewlonModel nowModel = Parameters.Newlons[name];
                    if (nowKaisou == 0)
                    {
                        nowModel.addDenni(firstParam[nowCou]);
                    }
                    nowModel.hakka();
                }
            }

            int outputLen = calcSosi[calcKaisou - 1];

            for (int nowCou = 0; nowCou < outputLen; nowCou++)
            {
                string name = calcKaisou.ToString() + "-" + (nowCou + 1).ToString();
                NewlonModel nowModel = Parameters.Newlons[name];
                shoriKekka.Add(nowModel.hakkaFinal());
            }

            this.shoriKekkaTrace.Add(shoriKekka);
            this.inputTrace.Add(firstParam);


            // The same list is passed into each call and returned, so it gathers the values for
            // all output neurons.
            List<double> gakushu = new List<double>();
            for (int outputCou = 0; outputCou < shoriKekka.Count; outputCou++)
            {
                string name = calcKaisou.ToString() + "-" + (outputCou + 1).ToString();
                double kyosi = kyosiParam[outputCou];
                //出力層は別で計算を実施
                gakushu = hyoukaDictionalyLast(name, kyosi, gakushu);
            }

            // Clearing runs after the backward pass, so that pass still sees the values left by
            // the forward pass.
            for (int nowKaisou = 0; nowKaisou < this.calcKaisou; nowKaisou++)
            {
                int len = this.calcSosi[nowKaisou];
                for (int nowCou = 0; nowCou < len; nowCou++)
                {
                    string name = (nowKaisou + 1).ToString() + "-" + (nowCou + 1).ToString();
                    NewlonModel nowModel = Parameters.Newlons[name];
                    nowModel.clearDenni();
                }
            }

            double sum = 0;
            double count = 0;
            foreach (double a in gakushu)
            {
                sum += a;

                count++;
            }

            // A plain mean of every gathered value. If there are no output neurons, count is 0 and
            // the double division gives NaN.
            double ave = sum / count;
            this.scoreList.Add(ave);
        }
        /// <summary>
        /// 入力した内容に応じて結果を取得
        /// </summary>
        /// <param name="firstParam">入力情報</param>
        public List<int>keisan(List<double> firstParam)
        {
            // Same forward pass and clearing as gakushu, but without teacher values, traces or
            // score.
            List<int> shoriKekka = new List<int>();

            for (int nowKaisou = 0; nowKaisou < this.calcKaisou; nowKaisou++)
            {
                int len = this.calcSosi[nowKaisou];
                for (int nowCou = 0; nowCou < len; nowCou++)
                {
                    string name = (nowKaisou + 1).ToString() + "-" + (nowCou + 1).ToString();
                    NewlonModel nowModel = Parameters.Newlons[name];
                    if (nowKaisou == 0)
                    {
                        nowModel.addDenni(firstParam[nowCou]);
                    }
                    nowModel.hakka();
                }
            }

            int outputLen = calcSosi[calcKaisou - 1];

            for (int nowCou = 0; nowCou < outputLen; nowCou++)
            {
                string name = calcKaisou.ToString() + "-" + (nowCou + 1).ToString();
                NewlonModel nowModel = Parameters.Newlons[name];
                // int.Parse on the double's text only succeeds for whole numbers in int range: 1
                // becomes "1" and parses, while 0.5 throws FormatException.
                shoriKekka.Add(int.Parse(nowModel.hakkaFinal().ToString()));
            }

            for (int nowKaisou = 0; nowKaisou < this.calcKaisou; nowKaisou++)
            {
                int len = this.calcSosi[nowKaisou];
                for (int nowCou = 0; nowCou < len; nowCou++)
                {
                    string name = (nowKaisou + 1).ToString() + "-" + (nowCou + 1).ToString();
                    NewlonModel nowModel = Parameters.Newlons[name];
                    nowModel.clearDenni();
                }
            }

            return shoriKekka;
        }
        /// <summary>
        /// 出力層ニューロンに対する学習
        /// </summary>
        /// <param name="name">ニューロンコード</param>
        /// <param name="kyosiParam">教師あり学習値</param>
        /// <param name="pGakushu">学習履歴(ひきわたし)</param>
        private List<double> hyoukaDictionalyLast(string name, double kyosiParam, List<double> pGakushu)
        {
            // The output neuron's own value from hyoukaFinal comes first in the list, then the
            // values from the backward walk through its predecessors.
            NewlonModel target = Parameters.Newlons[name];
            double gakushu = target.hyoukaFinal(kyosiParam);
            pGakushu.Add(gakushu);
            pGakushu = this.hyoukaDictionaly(name, kyosiParam, pGakushu);
            return pGakushu;
        }
        /// <summary>
        /// ニューロンに対する学習
        /// </summary>
        /// <param name="name">ニューロンコード</param>
        /// <param name="kyosiParam">教師あり学習値</param>
        /// <param name="pGakushu">学習履歴(ひきわたし)</param>
        private List<double> hyoukaDictionaly(string name, double kyosiParam, List<double> pGakushu)
        {
            //接続元ニューロンがなくなったら終了
            if(agoHashMap[name]== null || agoHashMap[name].Count == 0)
            {
                return pGakushu;		
            }
			List<string> agoList = agoHashMap[name];
			double sum = 0;
            // Sums each predecessor's connection value toward this neuron. Each predecessor then
            // gets a share in proportion to its value; with a sum of zero the division yields NaN
            // or infinity.
            foreach(string agoName in agoList)
			{
				NewlonModel agoModel = Parameters.Newlons[agoName];
                sum += agoModel.getSetuzokuDenni(name);
			}
            foreach (string agoName in agoList)
            {
                NewlonModel agoModel = Parameters.Newlons[agoName];
                // Example: predecessor values 2 and 6 with kyosiParam 1.0 give a sum of 8 and
                // shares 0.25 and 0.75. Each share is recursed with as that predecessor's own
                // teacher value.
                double hyouka = agoModel.getSetuzokuDenni(name) / sum;
                hyouka = hyouka* kyosiParam;
                double gakushu = agoModel.hyouka(hyouka, name);

                pGakushu.Add(gakushu);
				// A neuron is revisited once per path that reaches it. For layers 2-3-1, one
				// output adds 1 + 3 + 6 = 10 values.
				pGakushu = hyoukaDictionaly(agoName, hyouka, pGakushu);
			}
		    return pGakushu;
        }

        public List<double> getScoreList()
        {
            // Returns the internal list, so callers see later additions and their changes affect
            // it.
            return this.scoreList;
        }

        public void outputGakushuKekka(string fileName)
        {
            string Text = "";
        
            for (int kei = 0; kei < this.calcKaisou; kei++)
            {
                int len = this.calcSosi[kei];
            
                string line = "";

                // Produces one text line per layer. A neuron's successor values are joined by
                // commas, and neurons are joined by ':'. For two neurons with two successors each
                // the line is "a,b:c,d". The last layer has no successors and gives an empty line.
                for (int cou = 0; cou < len; cou++)
                {
                    string nowName = (kei+1).ToString() + "-" + (cou+1).ToString();
                    List<string> nextsNew = nexHashMap[nowName];
                    NewlonModel model = Parameters.Newlons[nowName];
                    string kanma = "";

                    foreach(string nextName in nextsNew)
                    {
                        // line holds ":" only for the first value of each neuron after the first,
                        // and is then emptied.
                        Text += kanma + line + model.getSetuzokuDenni(nextName).ToString();
                        kanma = ",";
                        line = "";
                    }

                    line = ":";
                }

                Text += "\r\n";
                
            }

            // false overwrites any existing file instead of appending.
            System.IO.StreamWriter writer = new System.IO.StreamWriter(fileName, false);
            writer.Write(Text);
            //StreamWriterを閉じる
            writer.Close();
        }

        public List<List<double>> getShoriTraceList()
        {
            // Returns the live internal list, one entry per gakushu call.
            return this.shoriKekkaTrace;
        }

        public List<List<double>> getInputTraceList()
        {
            return this.inputTrace;
        }
    }
}
