/*
 * Exercises NewlonCtrl through its public calls. The tests cover training on the same 3-4-2 data
 * as the example, the exact text of the saved weights, the 0.5 output threshold and one
 * hand-computed learning step. Saved output is checked by writing it to a temp file and reading it
 * back. A helper builds single-layer weight lists.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace WindowsFormsApplication1
{
    /// <summary>
    /// Parameters.Newlonsは共有なので、テストはこのクラス1つに置いて順に実行する
    /// </summary>
    public class NewlonCtrlTest
    {
        /// <summary>
        /// 学習結果をファイルに出して読み戻す
        /// </summary>
        private static string outputText(NewlonCtrl ctrl)
        {
            string fileName = Path.GetTempFileName();
            ctrl.outputGakushuKekka(fileName);
            string text = File.ReadAllText(fileName);
            File.Delete(fileName);
            return text;
        }

        /// <summary>
        /// Returns one layer whose i-th entry is the i-th input neuron's weight list, so
        /// weights(new[] { 0.5 }) links one input to one output.
        /// </summary>
        private static List<List<List<double>>> weights(params double[][] layer)
        {
            List<List<double>> listWeight = new List<List<double>>();
            foreach (double[] weight in layer)
            {
                listWeight.Add(new List<double>(weight));
            }
            return new List<List<List<double>>> { listWeight };
        }

        [Fact]
        public void gakushuKeisan()
        {
            NewlonCtrl ctrl = new NewlonCtrl();
            ctrl.setNewlons(3, new List<int> { 3, 4, 2 });
            double[][] inputs = { new double[] { 1, 0, 0 }, new double[] { 0, 1, 0 }, new double[] { 0, 0, 1 } };
            int[][] kyosis = { new[] { 0, 1 }, new[] { 1, 0 }, new[] { 1, 1 } };
            List<double> firstInput = null;
            for (int kaisuu = 0; kaisuu < 300; kaisuu++)
            {
                for (int cou = 0; cou < 3; cou++)
                {
                    List<double> input = new List<double>(inputs[cou]);
                    // Keeps only the first list built, so the later Assert.Same checks that the
                    // input trace stores that very instance.
                    firstInput = firstInput ?? input;
                    ctrl.gakushu(input, new List<double> { kyosis[cou][0], kyosis[cou][1] });
                }
            }

            for (int cou = 0; cou < 3; cou++)
            {
                Assert.Equal(kyosis[cou], ctrl.keisan(new List<double>(inputs[cou])));
            }
            List<double> scores = ctrl.getScoreList();
            Assert.Equal(900, scores.Count);
            // Compares the last pass with the first, each as the sum of three scores, so training
            // must lower the total error.
            Assert.True(scores[897] + scores[898] + scores[899] < scores[0] + scores[1] + scores[2]);
            Assert.Equal(900, ctrl.getShoriTraceList().Count);
            Assert.Equal(900, ctrl.getInputTraceList().Count);
            Assert.Same(firstInput, ctrl.getInputTraceList()[0]);
        }

        [Fact]
        public void outputGakushuKekka()
        {
            NewlonCtrl ctrl = new NewlonCtrl();
            ctrl.setNewlons(weights(new[] { 0.25, 0.5 }, new[] { 0.75, 1.0 }));
            // Weights print with default formatting, so 1.0 appears as 1; neurons are joined by
            // ':' and the output layer ends as an empty line.
            Assert.Equal("0.25,0.5:0.75,1\r\n\r\n", outputText(ctrl));

            ctrl.setNewlons(3, new List<int> { 2, 3, 1 });
            // Splitting on CRLF also yields an empty piece after the final line break, which is
            // why two empty strings are expected at the end.
            string[] lines = outputText(ctrl).Split(new[] { "\r\n" }, System.StringSplitOptions.None);
            // 2ニューロン×3重み、3ニューロン×1重み、出力層は空
            Assert.Equal(4, lines.Length);
            Assert.Equal(new[] { "", "" }, new[] { lines[2], lines[3] });
            int[] weightCounts = { 3, 1 };
            for (int kei = 0; kei < 2; kei++)
            {
                string[] newlons = lines[kei].Split(':');
                Assert.Equal(kei + 2, newlons.Length);
                foreach (string newlon in newlons)
                {
                    string[] values = newlon.Split(',');
                    Assert.Equal(weightCounts[kei], values.Length);
                    foreach (string value in values)
                    {
                        double weight = double.Parse(value);
                        Assert.True(weight >= 0 && weight < 1);
                    }
                }
            }
        }

        [Fact]
        public void keisanGakushuKekka()
        {
            NewlonCtrl ctrl = new NewlonCtrl();
            ctrl.setNewlons(weights(new[] { 0.5 }));
            // Input 1 times weight 0.5 gives potential 0.5, which meets the threshold; 0.98 gives
            // 0.49, which falls below it.
            Assert.Equal(new List<int> { 1 }, ctrl.keisan(new List<double> { 1 }));
            Assert.Equal(new List<int> { 0 }, ctrl.keisan(new List<double> { 0.98 }));
        }

        [Theory]
        [InlineData(1, "1.3:5.3\r\n\r\n", (7 + 0.7 + 0.7) / 3)]
        [InlineData(0, "1.9:6\r\n\r\n", (1 + 0.1) / 3)]
        public void gakushuRule(double secondInput, string kekka, double score)
        {
            NewlonCtrl ctrl = new NewlonCtrl();
            ctrl.setNewlons(weights(new[] { 2.0 }, new[] { 6.0 }));
            ctrl.gakushu(new List<double> { 1, secondInput }, new List<double> { 1 });
            Assert.Equal(kekka, outputText(ctrl));
            Assert.Equal(score, ctrl.getScoreList()[0], 10);
        }
    }
}
