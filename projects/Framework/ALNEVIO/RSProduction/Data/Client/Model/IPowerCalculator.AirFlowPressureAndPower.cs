#region Using Directives

using System;
using System.Collections.Generic;
using Deedle;
using ALNEVIO.RSProduction.Framework.Model;

#endregion Using Directives

namespace ALNEVIO.RSProduction.Data.Client.Model
{
    /// <summary>
    /// Power and flow computations for the redshroud air system. Pressure differences come in per
    /// timestamp, with one frame column per post.
    /// </summary>
    public interface IPowerCalculator
    {
        /// <summary>
        /// Calcul la puissance réelle par rapport à la puissance théorique
        /// </summary>
        /// <param name="efficiency">puissance réelle mesurée</param>
        /// <returns>Facteur de ratio de puissance</returns>
        double CalculateRealVersusTheoricPower(double efficiency);

        /// <summary>
        /// Calcul de la puissance électrique du redshroud
        /// </summary>
        /// <param name="p">Difference de pression</param>
        /// <param name="reelFlow">Debit réel d'air</param>
        /// <returns>Puissance électrique calculé</returns>
        double redPower(IDictionary<string, double> p, double reelFlow);

        /// <summary>
        /// Calcul la puissance électrique du redshroud avec le coût éléctrique
        /// </summary>
        /// <param name="p">Difference de pression</param>
        /// <param name="reelFlow">Débit réel d'air</param>
        /// <param name="gasValue">Volume de gaz consommé</param>
        /// <returns>Puissance électrique calculé</returns>
        double redPowerwithElecPrice(IDictionary<string, double> p, double reelFlow, double gasValue);

        /// <summary>
        /// Calcul la différence de pression entre les instrument et le service activ2
        /// </summary>
        /// <param name="frame">données données des difftents poteaux</param>
        /// <returns>différence de presssion par poteau</returns>
        Series<DateTime, double> calculPression(Frame<DateTime, int> frame);

        /// <summary>
        /// Calcul le flow en % par rapport au valeur du modèle Check reel "ou" Check design
        /// </summary>
        /// <param name="flow">Débit moyen d'air</param>
        /// <returns>Pourcentage du débit</returns>
        double calcFlowmodelMax(double flow);

        /// <summary>
        /// Calcul le débit réel moyen
        /// </summary>
        /// <param name="controller">données du controller</param>
        /// <param name="instrument">données des instruments</param>
        /// <returns>Débit réel moyen</returns>
        double calcFlowReelMoyen(double controller, double instrument);

        /// <summary>
        /// Calcul la différence de pression entre les instruments et l'ordre du modèle Check REEL "ou" Check Design
        /// </summary>
        /// <param name="frame">données données des difftents poteaux</param>
        /// <param name="allmodel">Indique si OrderINlet et Orderoutlet de D15 sont calculer</param>
        /// <returns>Différence de pressions</returns>
        Series<DateTime, double> calculPressionByOrder(Frame<DateTime, int> frame, bool allmodel);

        /// <summary>
        /// Calcul la fiabilité du capteur
        /// </summary>
        /// <param name="value">Points mesurés</param>
        /// <param name="pivot">Point pivot</param>
        /// <param name="numerator">Facteur de cacul de la performance minimale</param>
        /// <param name="denominator">Facteur de cacul de la performance minimale</param>
        /// <returns>Facteur de performance</returns>
        double CalculationOfTheReliabilityFactor(double value, double pivot, double numerator, double denominator);
    }
}
