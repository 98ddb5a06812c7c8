/*
 * Adds no state or behavior beyond its Property base; only its type and the IClassProperty
 * interface set it apart.
 */
namespace ALNEVIO.RSProduction.Framework.Workflow.ComponentModel {
    class ClassProperty : Property, IClassProperty {

        public ClassProperty()
        {

        }
    }
}
