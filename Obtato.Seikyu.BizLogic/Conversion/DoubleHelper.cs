/*
 * Converts between centimetres and pixels at 96 pixels per inch, so 2.54 cm gives 96 pixels.
 */
namespace Obtato.Seikyu.BizLogic.Conversion {
    public static class DoubleHelper {

        public static double CmToPixcel(this double cm) {
            return cm * 96d / 2.54;
        }

        public static double PixcelToCm(double pixcel) {
            return pixcel / 96d * 2.54;
        }

    }
 }
