/*
 * Trains a 3-4-2 network for 300 passes on three one-hot inputs, each paired with a two-value
 * target. It then prints the first and last recorded score and the thresholded outputs for each
 * input. It writes the weights to the file named by the first argument, or to a default name. It
 * parses that file back into nested weight lists, loads them into a fresh NewlonCtrl and prints
 * the outputs again, so the two printouts can be compared.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// 3-4-2のネットワークを学習させ、結果を保存して読み戻す例
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Row i of inputs is trained against row i of kyosis, so both arrays must keep the same
        /// length and order.
        /// </summary>
        private static double[][] inputs = { new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 } };
        private static double[][] kyosis = { new double[] { 0, 1 }, new double[] { 1, 0 }, new double[] { 1, 1 } };

        public static void Main(string[] args)
        {
            string fileName = args.Length > 0 ? args[0] : "gakushu.txt";

            NewlonCtrl ctrl = new NewlonCtrl();
            ctrl.setNewlons(3, new List<int> { 3, 4, 2 });
            // Each pass trains all three pairs in order, giving 900 gakushu calls; the tests
            // expect one score per call.
            for (int kaisuu = 0; kaisuu < 300; kaisuu++)
            {
                for (int cou = 0; cou < inputs.Length; cou++)
                {
                    ctrl.gakushu(new List<double>(inputs[cou]), new List<double>(kyosis[cou]));
                }
            }
            List<double> scoreList = ctrl.getScoreList();
            Console.WriteLine("score: " + scoreList[0] + " -> " + scoreList[scoreList.Count - 1]);
            printKeisan("keisan", ctrl);
            ctrl.outputGakushuKekka(fileName);

            NewlonCtrl yomikomi = new NewlonCtrl();
            yomikomi.setNewlons(readGakushuKekka(fileName));
            printKeisan("reload", yomikomi);
        }

        /// <summary>
        /// 3つの入力に対する結果を表示する
        /// </summary>
        private static void printKeisan(string title, NewlonCtrl ctrl)
        {
            foreach (double[] input in inputs)
            {
                List<int> kekka = ctrl.keisan(new List<double>(input));
                Console.WriteLine(title + " " + string.Join(",", input) + " -> " + string.Join(",", kekka));
            }
        }

        /// <summary>
        /// 学習結果ファイルを読む（1行1階層、ニューロンは":"、重みは","区切り。空の最終行は出力層なので除く）
        /// </summary>
        private static List<List<List<double>>> readGakushuKekka(string fileName)
        {
            string[] lines = File.ReadAllLines(fileName);
            List<List<List<double>>> setNewlonModels = new List<List<List<double>>>();
            // Stops one short of the last line, because that line holds the output layer, which
            // has no outgoing weights; for the 3-4-2 network this yields two layers, 3 lists of 4
            // weights and then 4 lists of 2.
            for (int kei = 0; kei < lines.Length - 1; kei++)
            {
                List<List<double>> listWeight = new List<List<double>>();
                foreach (string newlon in lines[kei].Split(':'))
                {
                    List<double> weight = new List<double>();
                    foreach (string value in newlon.Split(','))
                    {
                        weight.Add(double.Parse(value));
                    }
                    listWeight.Add(weight);
                }
                setNewlonModels.Add(listWeight);
            }
            return setNewlonModels;
        }
    }
}
