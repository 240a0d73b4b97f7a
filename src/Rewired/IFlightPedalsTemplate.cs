/*
 * Controller template interface that exposes three read-only axes for flight pedals: left pedal,
 * right pedal and slide.
 */
#pragma warning disable 1591
using UnityEngine;

namespace Rewired {
    public interface IFlightPedalsTemplate : IControllerTemplate {
        IControllerTemplateAxis leftPedal { get; }
        IControllerTemplateAxis rightPedal { get; }
        IControllerTemplateAxis slide { get; }
    }
}
