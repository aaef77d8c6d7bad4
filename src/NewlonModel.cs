/*
 * Models one neuron with linear propagation: a potential that accumulates incoming contributions,
 * one weight per named successor, and an error term. A forward step adds potential times weight to
 * each successor found in Parameters.Newlons, so potentials must be cleared before a new pass. The
 * output layer is read by thresholding at 0.5. Learning stores each output neuron's error first
 * and then updates predecessor weights from that stored error, so evaluation runs from the output
 * side backwards.
 */
using System;
using System.Collections.Generic;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// ニューロン1つ：接続先ごとの接続電位（重み）、電位、誤差を持つ
    /// </summary>
    public class NewlonModel
    {
        /// <summary>
        /// 全ニューロンで共有する乱数（同時に作られたニューロンが同じ重みにならないように）
        /// </summary>
        private static Random random = new Random();

        private string name;
        private List<string> nexts;
        /// <summary>
        /// Its keys are the names in nexts only after one of the reset overloads has run; until
        /// then hakka and getSetuzokuDenni throw KeyNotFoundException.
        /// </summary>
        private Dictionary<string, double> setuzokuDenni;
        private double denni;
        private double gosa;

        public NewlonModel(List<string> nexts, string name)
        {
            this.nexts = nexts;
            this.name = name;
            this.setuzokuDenni = new Dictionary<string, double>();
        }

        /// <summary>
        /// 接続電位を[0, 1)の乱数で初期化する
        /// </summary>
        public void reset()
        {
            foreach (string nextName in this.nexts)
            {
                this.setuzokuDenni[nextName] = random.NextDouble();
            }
            this.denni = 0;
        }

        /// <summary>
        /// 接続電位を学習結果で初期化する（weights[i]がi番目の接続先）
        /// </summary>
        public void reset(List<double> weights)
        {
            // Matches weights by position against nexts; a shorter list throws and extra entries
            // are ignored.
            for (int cou = 0; cou < this.nexts.Count; cou++)
            {
                this.setuzokuDenni[this.nexts[cou]] = weights[cou];
            }
            this.denni = 0;
        }

        public void addDenni(double denni)
        {
            this.denni += denni;
        }

        public void clearDenni()
        {
            this.denni = 0;
        }

        /// <summary>
        /// 発火：電位×接続電位を各接続先へ渡す
        /// </summary>
        public void hakka()
        {
            foreach (string nextName in this.nexts)
            {
                Parameters.Newlons[nextName].addDenni(this.denni * this.setuzokuDenni[nextName]);
            }
        }

        /// <summary>
        /// 出力層の結果：電位が0.5以上なら1、それ以外は0
        /// </summary>
        public double hakkaFinal()
        {
            return this.denni >= 0.5 ? 1 : 0;
        }

        public double getSetuzokuDenni(string nextName)
        {
            return this.setuzokuDenni[nextName];
        }

        /// <summary>
        /// 出力層の評価：誤差を保持し、その大きさを返す
        /// </summary>
        public double hyoukaFinal(double kyosi)
        {
            this.gosa = kyosi - this.denni;
            return Math.Abs(this.gosa);
        }

        /// <summary>
        /// 評価：誤差を保持し、接続先の誤差×電位で接続電位を更新して、更新量の大きさを返す
        /// </summary>
        /// <param name="hyouka">このニューロンが受け持つ教師値</param>
        /// <param name="nextName">接続先ニューロンコード（先に評価済み）</param>
        public double hyouka(double hyouka, string nextName)
        {
            this.gosa = hyouka - this.denni;
            // Reads the successor's stored error, so that neuron must already have been evaluated.
            // Example: a successor error of -7 and a potential of 1 give -0.7, so a weight of 2
            // becomes 1.3; a neuron with potential 0 leaves its weight unchanged.
            double henka = 0.1 * Parameters.Newlons[nextName].gosa * this.denni;
            this.setuzokuDenni[nextName] += henka;
            return Math.Abs(henka);
        }
    }
}
