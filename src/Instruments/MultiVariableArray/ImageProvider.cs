/*
 * Supplies four type images taken from the shared resource class. Each property fetches its image
 * on first access and caches it in a static field, so later reads return that same cached
 * instance. If the resource returns null, the null check fails again on the next read and the
 * fetch is retried.
 */
namespace torneTec.Visualization.Instruments.MultiVariableArray {

  [System.Serializable]
  public static class ImageProvider {

    public static System.Drawing.Image
    Calculated {
      get {
        if (m_Calculated == null) {
          m_Calculated = torneTec.Common.ManagedResources.Resource.Calculated_Type;
        }
        return m_Calculated;
      }
    }

    public static System.Drawing.Image
    Measurement {
      get {
        if (m_Measurement == null) {
          m_Measurement = torneTec.Common.ManagedResources.Resource.Measurement_Type;
        }
        return m_Measurement;
      }
    }

    public static System.Drawing.Image
    Parameter {
      get {
        if (m_Parameter == null) {
          m_Parameter = torneTec.Common.ManagedResources.Resource.Parameter_Type;
        }
        return m_Parameter;
      }
    }

    public static System.Drawing.Image
    String {
      get {
        if (m_String == null) {
          m_String = torneTec.Common.ManagedResources.Resource.String_Type;
        }
        return m_String;
      }
    }

    private static System.Drawing.Image m_Calculated;
    private static System.Drawing.Image m_Measurement;
    private static System.Drawing.Image m_Parameter;
    private static System.Drawing.Image m_String;
  }
}
