using Microsoft.VisualStudio.TestTools.UnitTesting;
using BriveMex.MainUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BriveMex.Tests
{
    [TestClass]
    public class ApartmentTest
    {
        private class InputAndResults
        {
            public string Input { get; }
            public int[] NumericResults { get; }
            public string[] TextResults { get; }

            public InputAndResults(string input, int[] numericResults, string[] textResults)
            {
                Input = input;
                NumericResults = numericResults;
                TextResults = textResults;
            }
        }

        /// <summary>
        /// Rows with both expectations null are inputs that must be rejected, including null and
        /// the empty string. A row with text results makes the numeric parse fail as a whole.
        /// </summary>
        private readonly InputAndResults[] _numberTests =
        {
            new InputAndResults(null, null, null),
            new InputAndResults("", null, null), //Yesntyiäisestä tyhjä, mutta sallitaan
            new InputAndResults("3+5+", null, null), //Ei kelpaa. Jäänyt osa?
            new InputAndResults("3+p", null, null), //Ei kelpaa. Väärin muotoiltu
            new InputAndResults("-4--5", null, null), //Ei kelpaa. Negatiivinen inkrementti
            new InputAndResults("4-7+2", null, null), //Ei kelpaa. Aloitus- ja inkrementtiluku samassa sanity-alueessa
            new InputAndResults("3,7,9,,10", null, null), //Ei kelpaa. Yksi luku tyhjä
            new InputAndResults("4-8-", null, null), //Ei kelpaa. Jäänyt osa?
            new InputAndResults("2--4", null, null), //Ei kelpaa. Jäänyt negatiivinen luku?
            new InputAndResults("--4", null, null), //Ei kelpaa. Negatiivinen aloitus, samassa sanity-alueessa
            new InputAndResults(" 4,7 ,   9", new []{4, 7, 9}, null), //OK nyt. Ylimääräiset välilyönnit eivät loukkaa
            new InputAndResults("-4--2", new []{-4, -3, -2}, null), //OK nyt. Negatiivinen aloitus- ja päättylukuluku
            new InputAndResults("-2-0", new []{-2, -1, 0}, null), //OK nyt. Negatiivinen aloitusluku, normiinkrementti
            new InputAndResults("0-2", new []{0, 1, 2}, null), //OK nyt. Nolla voi olla aloitusluku, normiinkrementti
            new InputAndResults("4+2", new []{4, 5}, null), //OK nyt. 2-askelluksin
            new InputAndResults(" - 4- -2,  -2-0, 0-2, 4+2", new []{-4, -3, -2, -1, 0, 1, 2, 4, 5 }, null), //OK nyt. Kaikkea sekaisin
            
            new InputAndResults("paskaa", null, new []{"paskaa" }), //OK nyt. Ei ole numero muttei myöskään inkrementti
            new InputAndResults("aa, bb, cc", null, new string[]{"aa", "bb", "cc" }), 
            new InputAndResults("A-1,A-2", null, new string[]{"A-1", "A-2" }), //OK nyt. Tavuviivallinen tunnus säilyy kokonaisena
            new InputAndResults("1-2,kakkamoi,3", new []{1, 2, 3 }, new string[]{"kakkamoi" })
        };

        [TestMethod]
        public void AddApartments()
        {
            //Kun ohjelman pitää päätellä kokonaisluvut inputin perusteella, 
            //se parsirii yllä olevan taulukon alussa olevan kaltaiset inputit kokonaisluvuiksi 

            foreach (var test in _numberTests)
            {
                // Integer parse: any non-numeric label makes the whole result null, so
                // "1-2,kakkamoi,3" must give null rather than {1, 2, 3}.
                TestInput(test, x => x.TextResults != null ? null : x.NumericResults);
                
                //Kun ohjelma pitää päätellä merkkijonoina, se parsii sekä "A, B, C" että
                //yllä olevan taulukon alussa olevat "1-5" jne. syötteen merkkijonoiksi
                TestInput(test, x =>
               {
                   // Input rejected as malformed must stay rejected when parsed as text too.
                   if(x.TextResults == null && x.NumericResults == null)
                       return null;

                   // Labels come before numbers, so "1-2,kakkamoi,3" is expected as {"kakkamoi",
                   // "1", "2", "3"} and the text parse must keep that order.
                   var result = new List<string>();
                   if(x.TextResults != null)
                       result.AddRange(x.TextResults);

                   if(x.NumericResults != null)
                       foreach(var num in x.NumericResults)
                           result.Add(num.ToString());

                   return result.ToArray();
               });
            }
        }

        private static void TestInput<TValue>(InputAndResults test, Func<InputAndResults, TValue[]> getProperty)
        {
            var result = NewApartmentViewModel.ParseInput<TValue>(test.Input, true);
            var results = getProperty(test);

            if(results != null)
            {
                Assert.IsNotNull(result);
                // Count is checked first so the loop below cannot run past either array.
                Assert.AreEqual(results.Length, result.Count);

                // Compared by position, so the order of parsed values matters: "4+2" must give 4
                // and then 5.
                for(var i = 0; i < result.Count; i++)
                    Assert.AreEqual(results.GetValue(i), result[i]);
            }
            else
                Assert.IsNull(result);
        }
    }
}
