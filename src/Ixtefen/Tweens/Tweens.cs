/*
 * Easing curves that map progress t, normally 0 to 1, to an eased value, in linear, sine, back,
 * bounce, circ, cubic, elastic, expo, quad, quart and quint forms. Every function is pure and
 * keeps no state, and in and out variants mirror one another. Most in-out variants double t, run
 * the in curve on the first half and the out curve on the second half, then halve the result,
 * adding 0.5 for the second half. Back and elastic curves go outside 0..1 and take tuning values,
 * where 0 selects a built-in default.
 */
using UnityEngine;

namespace Ixtefen.Tweens {
    public static class Tweens {
        private const float PI_X2 = Mathf.PI * 2;

        //INTERPOLATIONS
        public static float Linear(float t) {
            return t;
        }

        //SINE
        public static float SineEaseIn(float t) {
            return -Mathf.Cos(t * Mathf.PI / 2) + 1;
        }
    
        public static float SineEaseOut(float t) {
            return Mathf.Sin(t * Mathf.PI / 2);
        }

        public static float SineEaseInOut(float t) {
            return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1);
        }
    
        //BACK
        public static float BackEaseIn(float t, float custom1, float custom2) {
            float overshoot = custom1;
            if(overshoot == 0f) {
                overshoot = 1.70158f;
            }

            if(custom2 == 0f) { //patch
                custom2 = 1;
            }

            return t * t * ((overshoot + custom2) * t - overshoot);
        }
    
        public static float BackEaseOut(float t, float custom1) {
            float overshoot = custom1;
            if(overshoot == 0f) {
                overshoot = 1.70158f;
            }

            // Shifting t by 1 puts the end of the curve at the cubic's origin, so t=1 gives
            // exactly 1, while values just before it rise above 1.
            t = t - 1f;
            return t * t * ((overshoot + 1) * t + overshoot) + 1;
        }
    
        public static float BackEaseInOut(float t, float custom1) {
            float overshoot = custom1;
            if(overshoot == 0f) {
                overshoot = 1.70158f;
            }

            overshoot = overshoot * 1.525f;
            // After doubling, the first half runs an ease-in back curve and the second half runs
            // ease-out shifted by 2, each halved. At t=0.5 the second branch gives 0.5 * (-1 + 2)
            // = 0.5, so the halves meet.
            t = t * 2f;
            if(t < 1f) {
                return .5f * (t * t * ((overshoot + 1) * t - overshoot));
            }else {
                t = t - 2f;
                return .5f * (t * t * ((overshoot + 1) * t + overshoot) + 2);
            }
        }
    
        //BOUNCE
        public static float BounceEaseIn(float t) {
            // Mirrors the out curve on both axes: t=0.25 returns 1 - BounceEaseOut(0.75), which is
            // about 1 - 0.9727 = 0.027.
            return 1f - BounceEaseOut(1f - t);
        }
    
        /// <summary>
        /// Four parabolic arcs with the same curvature meet at value 1 on each boundary, with low
        /// points of 0.75, 0.9375 and 0.984375. For example, t=1 gives 7.5625 * (0.125/2.75)² +
        /// 0.984375 = 0.015625 + 0.984375 = 1.
        /// </summary>
        public static float BounceEaseOut(float t) {
            if(t < (1 / 2.75f)) {
                return 7.5625f * t * t;
            } else if(t < (2 / 2.75f)) {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            } else if(t < (2.5f / 2.75f)) {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + .9375f;
            } else {
                t -= 2.625f/2.75f;
                return 7.5625f*t*t + .984375f;
            }
        }
    
        public static float BounceEaseInOut(float t) {
            if(t < .5f) {
                return BounceEaseIn(t * 2f) * 0.5f;
            }

            return BounceEaseOut(t * 2f - 1f) * 0.5f + 0.5f;
        }

        //CIRC
        public static float CircEaseIn(float t) {
            // Valid only for t from -1 to 1; outside that range the square root argument is
            // negative and Mathf.Sqrt yields NaN.
            return -(Mathf.Sqrt(1f - t * t) - 1);
        }
    
        public static float CircEaseOut(float t) {
            t--;
            return Mathf.Sqrt(1f - t * t);
        }
    
        public static float CircEaseInOut(float t) {
            t *= 2f;
            if(t < 1f) {
                return -0.5f * (Mathf.Sqrt(1f - t * t) - 1);
            }

            t -= 2;
            return 0.5f * (Mathf.Sqrt(1f - t * t) + 1);
        }

        //CUBIC
        public static float CubicEaseIn(float t) {
            return t * t * t;
        }
    
        public static float CubicEaseOut(float t) {
            t -= 1;
            return t * t * t + 1;
        }
    
        public static float CubicEaseInOut(float t) {
            t *= 2f;
            if(t < 1f) {
                return 0.5f * t * t * t;
            }
            
            t -= 2;
            return 0.5f * (t * t * t + 2);
        }

        //ELASTIC
        public static float ElasticEaseIn(float t, float custom1, float custom2) {
            float amplitude = custom1;
            float period = custom2;
            // Endpoints are returned exactly, so float error from the power and sine terms never
            // reaches the start or end value.
            if(t == 0f) {
                return 0f;
            }
            else if(t == 1f) {
                return 1f;
            } else {
                float s = 0f;
                if(period == 0f) {
                    period = 0.3f;
                }
                // s is chosen so that sin(s·2π/period) = 1/amplitude, which makes the formula give
                // exactly amplitude·(1/amplitude) = 1 at t=1. With the defaults, s = 0.3/4 = 0.075
                // and sin(π/2) = 1. Amplitudes below 1 are raised to 1.
                if(amplitude == 0f || amplitude < 1f) {
                    amplitude = 1f;
                    s = period / 4f;
                } else {
                    s = period / PI_X2 * Mathf.Asin(1/amplitude);
                }

                t -= 1;
                return -(amplitude * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * PI_X2 / period));
            }
        }

        public static float ElasticEaseOut(float t, float custom1, float custom2) {
            float amplitude = custom1;
            float period = custom2;
            if(t == 0f) {
                return 0f;
            } else if(t == 1f) {
                return 1f;
            }

            if(period == 0f) {
                period = 0.3f;
            }

            float s = 0f;
            if(amplitude == 0f || amplitude < 1f) {
                amplitude = 1f;
                s = period / 4f;
            } else {
                s = period / PI_X2 * Mathf.Asin(1f / amplitude);
            }

            return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * PI_X2 / period) + 1;
        }

        public static float ElasticEaseInOut(float t, float custom1, float custom2) {
            float amplitude = custom1;
            float period = custom2;
            if(t == 0f) {
                return 0f;
            } else if(t == 1f) {
                return 1f;
            }

            float s = 0f;
            t *= 2f;
            if(period == 0f) {
                // The in-out default period is 1.5 times the single-curve default, giving 0.45
                // when custom2 is 0.
                period = 0.3f*1.5f;
            }
        
            if(amplitude == 0f || amplitude < 1f) {
                amplitude = 1f;
                s = period / 4f;
            } else {
                s = period / PI_X2 * Mathf.Asin(1f / amplitude);
            }

            if(t < 1f) {
                t -= 1f;
                return -.5f * (amplitude * Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s)*PI_X2 / period));
            }

            t -= 1f;
            return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * PI_X2 / period)*.5f + 1;
        }

        //EXPO
        public static float ExpoEaseIn(float t) {
            if(t == 0f) {
                return 0f;
            }

            // The subtraction makes t=1 give 0.999 and would push t=0 just below zero (2^-10 -
            // 0.001), so t=0 is returned as 0 directly.
            return Mathf.Pow(2f, 10f * (t - 1)) - 0.001f;
        }

        public static float ExpoEaseOut(float t) {
            // Without this case, t=1 would give 1 - 2^-10, which is about 0.999, instead of 1.
            if(t == 1) {
                return 1;
            }

            return -Mathf.Pow(2f, -10f * t) + 1;
        }

        public static float ExpoEaseInOut(float t) {
            if(t == 0) {
                return 0;
            }

            if(t == 1) {
                return 1;
            }

            t *= 2f;
            if(t < 1) {
                return 0.5f * Mathf.Pow(2f, 10f * (t - 1));
            }

            return 0.5f * (-Mathf.Pow(2f, -10f * (t - 1)) + 2);
        }

        //QUAD
        public static float QuadEaseIn(float t) {
            return t * t;
        }
    
        public static float QuadEaseOut(float t) {
            return -(t * (t - 2));
        }
    
        public static float QuadEaseInOut(float t) {
            t *= 2f;
            if(t < 1f) {
                return 0.5f * t * t;
            }
            
            t -= 1;
            // With t now running 0..1 for the second half, -0.5(t(t-2) - 1) rises from 0.5 at t=0
            // to 1 at t=1.
            return -0.5f * (t * (t - 2) - 1);
        }
    
        //QUART
        public static float QuartEaseIn(float t) {
            return t * t * t * t;
        }
    
        public static float QuartEaseOut(float t) {
            t--;
            return -(t * t * t * t - 1);
        }
    
        public static float QuartEaseInOut(float t) {
            t *= 2;
            if(t < 1) {
                return 0.5f * t * t * t * t;
            }
            
            t -= 2;
            return -0.5f * (t * t * t * t - 2);
        }

        //QUINT
        public static float QuintEaseIn(float t) {
            return t * t * t * t * t;
        }

        public static float QuintEaseOut(float t) {
            t--;
            return t * t * t * t * t + 1;
        }

        public static float QuintEaseInOut(float t) {
            t *= 2f;
            if(t < 1f) {
                return 0.5f * t * t * t * t * t;
            }
            
            t -= 2;
            return 0.5f * (t * t * t * t * t + 2);
        }
    }
}
