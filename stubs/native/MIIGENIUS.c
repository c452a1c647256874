/* Stand-in for the scanner controller library MIIGENIUS (a device that is not here): it reports
 * a fixed model code and sub code, so the program takes the scanner as present and sets up TWAIN. */
#include <stdint.h>

#define MODEL_CODE 0x0C45
#define SUB_MODEL_CODE 0x0001

uint16_t C45D_GMC(void) { return MODEL_CODE; }

uint16_t C45D_GSMC(void) { return SUB_MODEL_CODE; }
