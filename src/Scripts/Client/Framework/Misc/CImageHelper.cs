/*
 * Queues textured sprite draws in screen pixels and later turns them into triangles for the UI
 * camera's DMUIContainer; the DrawImage* methods draw right away instead. The Push* methods check
 * the texture, fill a DrawData and append it to a static queue. Flush walks the queue in order and
 * builds triangles for each entry: a rotated or mirrored quad, an angle-clipped square, or a ring
 * strip. Each run of consecutive entries that share a texture is sent as one batch, and the queue
 * is emptied. Screen positions count y downward from the top, and image areas are pixel rectangles
 * whose y also counts from the top of the texture.
 */
using UnityEngine;

namespace ZaldaDor.Framework.Misc
{
    public static class CImageHelp
    {
        /// <summary>
        /// Requests added by the Push* methods; they wait here until Flush draws them in insertion
        /// order and then clears the list.
        /// </summary>
        private static BetterList<DrawData> s_DrawBuffer = new BetterList<DrawData>();
        /// <summary>
        /// Scratch triangle list for the run of same-texture entries that Flush is building; it is
        /// reused on every call and cleared before and after each batch.
        /// </summary>
        private static BetterList<triData> lastDrawBuffer = new BetterList<triData>();

        /// <summary>
        /// One queued request. Center is in screen pixels, and _RtImageArea is the pixel rectangle
        /// sampled from _Texture. Scale multiplies that rectangle's size, rotation is in degrees
        /// and alpha goes to every vertex colour.
        /// </summary>
        public class DrawData
        {
            public Vector2 _Center;
            public Texture2D _Texture;
            public Rect _RtImageArea;
            public float _ScaleX;
            public float _ScaleY;
            public float _Rotate;
            public float _Alpha;
            public bool _Mirror;
            public bool _bClipAngle;
            /// <summary>
            /// In degrees. The angle-clip path wraps a centre above 180 by subtracting 360, and the
            /// arc spans _AngleCenter ± half of _AngleRange.
            /// </summary>
            public float _AngleCenter;
            public float _AngleRange;
            public bool _bRing;
            /// <summary>
            /// Inner radius of the ring before it is multiplied by the scale; the ring's thickness
            /// is the image area's height times the same scale.
            /// </summary>
            public float _fRingRadius;

            /// <summary>
            /// Only the mode flags are set here; the numeric fields start at zero, so each Push
            /// overload must set scale and alpha, or the entry draws as a degenerate, invisible
            /// shape.
            /// </summary>
            public DrawData()
            {
                _Mirror = false;
                _bClipAngle = false;
                _bRing = false;
            }
        }

        /// <summary>
        /// One triangle in screen pixels, with a UV per corner; one alpha is shared by all three
        /// corners when the vertex colours are built.
        /// </summary>
        public struct triData
        {
            public Vector3 vet0;
            public Vector3 vet1;
            public Vector3 vet2;
            public Vector2 uv0;
            public Vector2 uv1;
            public Vector2 uv2;
            public float alpha;
        }

        public static void Init()
        {

        }


        /// <summary>
        /// Every Push overload follows the same pattern: a null texture is logged and dropped, so
        /// the queue never holds a null texture. This overload draws the whole texture at its pixel
        /// size with no rotation and full opacity.
        /// </summary>
        public static void Push(Vector2 center, Texture2D tex)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = GetImageRect(tex);
            drawData._ScaleX = 1f;
            drawData._ScaleY = 1f;
            drawData._Rotate = 0f;
            drawData._Alpha = 1f;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Whole texture, uniform scale, unrotated and opaque.
        /// </summary>
        public static void Push(Vector2 center, Texture2D tex, float fScale)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = GetImageRect(tex);
            drawData._ScaleX = fScale;
            drawData._ScaleY = fScale;
            drawData._Rotate = 0f;
            drawData._Alpha = 1f;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Draws only imageRect, a pixel rectangle inside tex, with uniform scale s, rotation r in
        /// degrees and alpha a.
        /// </summary>
        public static void Push(Vector2 center, Texture2D tex, Rect imageRect, float s, float r, float a)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = new Rect(imageRect);
            drawData._ScaleX = s;
            drawData._ScaleY = s;
            drawData._Rotate = r;
            drawData._Alpha = a;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Same as the previous overload, but the x and y scales are separate, so the sprite can be
        /// stretched.
        /// </summary>
        public static void Push(Vector2 center, Texture2D tex, Rect imageRect, Vector2 s, float r, float a)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = new Rect(imageRect);
            drawData._ScaleX = s.x;
            drawData._ScaleY = s.y;
            drawData._Rotate = r;
            drawData._Alpha = a;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Whole texture, with uniform scale, rotation and alpha.
        /// </summary>
        public static void Push(Vector2 center, Texture2D tex, float s, float r, float a)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = GetImageRect(tex);
            drawData._ScaleX = s;
            drawData._ScaleY = s;
            drawData._Rotate = r;
            drawData._Alpha = a;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Whole texture, with separate x and y scales plus rotation and alpha.
        /// </summary>
        public static void Push(Vector2 center, Texture2D tex, Vector2 s, float r, float a)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = GetImageRect(tex);
            drawData._ScaleX = s.x;
            drawData._ScaleY = s.y;
            drawData._Rotate = r;
            drawData._Alpha = a;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Sets _bClipAngle, so Flush shows only the part of a square centred on center that lies
        /// inside the arc angleCenter ± angleRange/2, given in degrees.
        /// </summary>
        public static void PushRound(Vector2 center, Texture2D tex, Rect imageRect, Vector2 s, float r, float a,
            float angleCenter, float angleRange)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = new Rect(imageRect);
            drawData._ScaleX = s.x;
            drawData._ScaleY = s.y;
            drawData._Rotate = r;
            drawData._Alpha = a;
            drawData._bClipAngle = true;
            drawData._AngleCenter = angleCenter;
            drawData._AngleRange = angleRange;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// The defaults of centre 180 and range 360 give a start angle of 0 and a full circle.
        /// </summary>
        public static void PushRing(Vector2 center, Texture2D tex, Rect imageRect, float a, float fScale,
            float fRadius)
        {
            PushRing(center, tex, imageRect, a, fScale, fRadius, 180f, 360f);
        }

        /// <summary>
        /// Rotation is stored as 0, and the same fScale scales both the radius and the ring's
        /// thickness; the strip bends along the arc from angleCenter − angleRange/2 to angleCenter
        /// + angleRange/2.
        /// </summary>
        public static void PushRing(Vector2 center, Texture2D tex, Rect imageRect, float a, float fScale, float fRadius,
            float angleCenter, float angleRange)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = new Rect(imageRect);
            drawData._ScaleX = fScale;
            drawData._ScaleY = fScale;
            drawData._Rotate = 0f;
            drawData._Alpha = a;
            drawData._bRing = true;
            drawData._fRingRadius = fRadius;
            drawData._AngleCenter = angleCenter;
            drawData._AngleRange = angleRange;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Like the stretched Push, but _Mirror makes Flush flip the quad horizontally about its
        /// centre.
        /// </summary>
        public static void PushMirror(Vector2 center, Texture2D tex, Rect imageRect, Vector2 s, float r, float a)
        {
            if (null == tex)
            {
                CRoot.GetInstance().GetLogService().LogConsole("null To tex !!");
                return;
            }

            DrawData drawData = new DrawData();
            drawData._Center = new Vector2(center.x, center.y);
            drawData._Texture = tex;
            drawData._RtImageArea = new Rect(imageRect);
            drawData._ScaleX = s.x;
            drawData._ScaleY = s.y;
            drawData._Rotate = r;
            drawData._Alpha = a;
            drawData._Mirror = true;

            s_DrawBuffer.Add(drawData);
        }

        /// <summary>
        /// Turns the queue into triangle batches. Only consecutive entries with the same texture
        /// share a batch, so textures A, A, B, A give three batches: AA, B and A. The order of
        /// entries is kept, and the queue and scratch list are left empty.
        /// </summary>
        public static void Flush()
        {
            if (s_DrawBuffer.size == 0)
            {
                return;
            }

            // Clears the scratch list so that triangles from an earlier Flush cannot leak into the
            // first batch.
            lastDrawBuffer.Clear();
            Texture2D lastTex = null;
            for (int i = 0; i < s_DrawBuffer.size; i++)
            {
                var drawData = s_DrawBuffer[i];
                // lastTex is null only for the first entry, because Push never queues a null
                // texture; after that, any change of texture sends the finished run first.
                if (null == lastTex)
                {
                    lastTex = drawData._Texture;
                }
                else if (lastTex != drawData._Texture)
                {
                    _DrawImageShader(lastTex, lastDrawBuffer);
                    lastDrawBuffer.Clear();
                    lastTex = drawData._Texture;
                }

                // The angle-clip check comes first, so an entry with both flags set is drawn as an
                // angle clip. The ring path uses _ScaleX as its single scale.
                if (drawData._bClipAngle)
                {
                    GetDrawVerteies(ref lastDrawBuffer, drawData._Center, drawData._Texture, drawData._RtImageArea,
                        new Vector2(drawData._ScaleX, drawData._ScaleY),
                        drawData._Rotate, drawData._Mirror, drawData._Alpha, drawData._AngleCenter,
                        drawData._AngleRange);
                }
                else if (drawData._bRing)
                {
                    GetDrawVerteiesRing(ref lastDrawBuffer, drawData._Center, drawData._fRingRadius, drawData._Texture,
                        drawData._RtImageArea, drawData._Alpha, drawData._ScaleX, drawData._AngleCenter,
                        drawData._AngleRange);
                }
                else
                {
                    GetDrawVerteies(ref lastDrawBuffer, drawData._Center, drawData._Texture, drawData._RtImageArea,
                        new Vector2(drawData._ScaleX, drawData._ScaleY),
                        drawData._Rotate, drawData._Mirror, drawData._Alpha);
                }
            }

            // Sends the last run, which the loop never reaches on its own.
            _DrawImageShader(lastTex, lastDrawBuffer);

            s_DrawBuffer.Clear();
            lastDrawBuffer.Clear();
        }

        /// <summary>
        /// Covers the whole screen with the whole texture, from pixel (0,0) at the top-left to
        /// (Screen.width, Screen.height). Returns false only for a null texture.
        /// </summary>
        public static bool DrawImageFullScreen(Texture2D texture)
        {
            if (null == texture)
            {
                return false;
            }

            // Corner order is top-left, bottom-left, top-right, bottom-right, which matches the UV
            // order and the two triangles built by the quad overload of _DrawImageShader.
            Vector3[] verteies = new Vector3[4];
            verteies[0].x = 0f;
            verteies[0].y = 0f;
            verteies[0].z = 0.5f;
            verteies[1].x = 0f;
            verteies[1].y = Screen.height;
            verteies[1].z = 0.5f;

            verteies[2].x = Screen.width;
            verteies[2].y = 0f;
            verteies[2].z = 0.5f;
            verteies[3].x = Screen.width;
            verteies[3].y = Screen.height;
            verteies[3].z = 0.5f;

            _DrawImageShader(verteies, texture);
            return true;
        }

        /// <summary>
        /// Draws immediately, without queuing, so the call is not batched with queued entries and
        /// does not wait for Flush.
        /// </summary>
        public static bool DrawImage(Vector2 center, Texture2D texture)
        {
            Rect rtImageArea = GetImageRect(texture);
            // Passes the full texture rectangle at scale 1 and alpha 1.
            return DrawImageSA(center, texture, rtImageArea, 1f, 1f);
        }

        public static bool DrawImage(Vector2 center, Texture2D texture, float fScale)
        {
            Rect rtImageArea = GetImageRect(texture);
            return DrawImageSA(center, texture, rtImageArea, fScale, 1f);
        }
        

        /// <summary>
        /// Whole texture with uniform scale and alpha.
        /// </summary>
        public static bool DrawImageSA(Vector2 center, Texture2D texture, float fScale, float fAlpha)
        {
            Rect rtImageArea = GetImageRect(texture);
            return DrawImageSA(center, texture, rtImageArea, fScale, fAlpha);
        }

        public static bool DrawImageSA(Vector2 center, Texture2D texture, Vector2 v2Scale, float fAlpha)
        {
            Rect rtImageArea = GetImageRect(texture);
            return DrawImageSA(center, texture, rtImageArea, v2Scale, fAlpha);
        }

        /// <summary>
        /// A uniform scale is turned into a vector so that one overload does the geometry.
        /// </summary>
        public static bool DrawImageSA(Vector2 center, Texture2D texture, Rect rtImageArea, float fScale, float fAlpha)
        {
            return DrawImageSA(center, texture, rtImageArea, new Vector2(fScale, fScale), fAlpha);
        }

        /// <summary>
        /// Builds an unrotated quad. Example: area 64×32, scale (2,2), centre (100,100) gives
        /// half-sizes 64 and 32, so x runs 36..164 and y runs 68..132. A null texture returns false
        /// before any geometry is made.
        /// </summary>
        public static bool DrawImageSA(Vector2 center, Texture2D texture, Rect rtImageArea, Vector2 v2Scale, float fAlpha)
        {
            if (null == texture)
            {
                return false;
            }

            float width = 0.5f * v2Scale.x * rtImageArea.width;
            float height = 0.5f * v2Scale.y * rtImageArea.height;
            Vector3[] verteies = new Vector3[4];
            verteies[0].x = center.x - width;
            verteies[0].y = center.y - height;
            verteies[0].z = 0.5f;
            verteies[1].x = center.x - width;
            verteies[1].y = center.y + height;
            verteies[1].z = 0.5f;
            verteies[2].x = center.x + width;
            verteies[2].y = center.y - height;
            verteies[2].z = 0.5f;
            verteies[3].x = center.x + width;
            verteies[3].y = center.y + height;
            verteies[3].z = 0.5f;

            // Converts the pixel area into the texture-coordinate rectangle used for the four
            // corners.
            Rect rtUIArea = GetUIRect(texture, rtImageArea);
            return _DrawImageShader(verteies, texture, rtUIArea, fAlpha);
        }

        /// <summary>
        /// Like DrawImageSA, but the quad is rotated by fRotate degrees about the centre; a null
        /// texture returns false.
        /// </summary>
        public static bool DrawImageSRA(Vector2 center, Texture2D texture, Rect rtImageArea, float fScale, float fRotate, float fAlpha)
        {
            if (null == texture)
            {
                return false;
            }

            Vector3[] verteies = GetDrawVerteies(center, texture, rtImageArea, fScale, fRotate);
            Rect rtUIArea = GetUIRect(texture, rtImageArea);
            return _DrawImageShader(verteies, texture, rtUIArea, fAlpha);
        }


        /// <summary>
        /// Returns the full-texture rectangle in pixels, or an all-zero rectangle for a null
        /// texture.
        /// </summary>
        public static Rect GetImageRect(Texture2D texture)
        {
            Rect rtImageArea = new Rect();

            if (null != texture)
            {
                rtImageArea.x = 0f;
                rtImageArea.y = 0f;
                rtImageArea.width = texture.width;
                rtImageArea.height = texture.height;
            }

            return rtImageArea;
        }


        /// <summary>
        /// Appends the part of a square that lies inside an arc, as up to eight 45° wedges from the
        /// centre. Returns false only for a null texture. fRotate and mirror are accepted here, but
        /// this body does not read them.
        /// </summary>
        public static bool GetDrawVerteies(ref BetterList<triData> listResult, Vector2 center, Texture2D texture, Rect rtImageArea, Vector2 v2Scale,
            float fRotate, bool mirror, float alpha, float angleCenter, float angleRange)
        {
            if (null == texture)
            {
                return false;
            }

            float width = 0.5f * v2Scale.x * rtImageArea.width;
            float height = 0.5f * v2Scale.y * rtImageArea.height;
            // The drawn shape is a square with half-side equal to the smaller half-size, so a
            // 100×60 area at scale 1 becomes a 60×60 square.
            float len = Mathf.Min(width, height);
            Rect rtUI = GetUIRect(texture, rtImageArea);
            // Wedge index i joins point i to point i+1, wrapping at the end; the index tests below
            // go up to 7, so eight points around the rectangle are expected.
            Vector2[] uiPoints = CMathHelp.FormatRect(rtUI);
            
            Rect tempRt = new Rect(center.x - len, center.y - len, 2f * len, 2f * len);
            Vector2[] drawPoints = CMathHelp.FormatRect(tempRt);

            Vector2 v2UiCenter = rtUI.center;

            Vector2 v2Area = Vector2.zero;
            // Brings the centre into (−180, 180], so a centre of 270 becomes −90.
            if (180f < angleCenter)
            {
                angleCenter -= 360f;
            }
            // The interval is stored high-first. Example: centre 270 and range 90 give (−45,
            // −135).
            v2Area.Set(angleCenter + 0.5f * angleRange, angleCenter - 0.5f * angleRange);

            for (int index = 0; index < uiPoints.Length; ++index)
            {
                int n2 = (index + 1) % uiPoints.Length;

                // Wedge index i covers 90−45i down to 45 less: 0 is 90..45, 1 is 45..0, 2 is
                // 0..−45, 3 is −45..−90, 4 is −90..−135 and 5 is −135..−180. Wedges 6 and 7 would
                // fall below −180, so they are shifted to 180..135 and 135..90.
                float tmp0 = 90f - 45f * index;
                float tmp1 = tmp0 - 45f;
                if (-180f >= tmp0)
                {
                    tmp0 += 360f;
                    tmp1 += 360f;
                }

                Vector2 v2Angle = Vector2.zero;
                v2Angle.Set(tmp0, tmp1);

                // The wedge's angles are intersected with the requested arc; the width of the
                // resulting interval decides whether the wedge is skipped, drawn whole or cut.
                Vector2 v2Area0 = CMathHelp.Intersection(v2Angle, v2Area);
                float range = Mathf.Abs(v2Area0.y - v2Area0.x);
                // A near-zero overlap is skipped, so no sliver triangles are emitted.
                if (0.001f >= range)
                {
                    continue;
                }
                else if (44.999f <= range)
                {
                    // 整个三角形全在圆弧内
                    triData triAdd = new triData();
                    // The wedge uses the centre and two adjacent square points, with texture
                    // coordinates taken from the matching corners of the image area.
                    triAdd.alpha = alpha;
                    triAdd.vet0.Set(center.x, center.y, 0.5f);
                    triAdd.vet1.Set(drawPoints[index].x, drawPoints[index].y, 0.5f);
                    triAdd.vet2.Set(drawPoints[n2].x, drawPoints[n2].y, 0.5f);
                    triAdd.uv0.Set(v2UiCenter.x, v2UiCenter.y);
                    triAdd.uv1.Set(uiPoints[index].x, uiPoints[index].y);
                    triAdd.uv2.Set(uiPoints[n2].x, uiPoints[n2].y);
                    listResult.Add(triAdd);
                    continue;
                }
                else
                {
                    // 三角形的一部分在圆弧内
                    triData triAdd = new triData();
                    triAdd.alpha = alpha;
                    // Each cut boundary ray meets the square where the tangent of its angle gives
                    // the offset from the centre. The magnitudes are taken here, and the sign is
                    // set per wedge below.
                    float fTan0 = Mathf.Tan(Mathf.Deg2Rad * v2Area0.x);
                    float fTan1 = Mathf.Tan(Mathf.Deg2Rad * v2Area0.y);
                    fTan0 = Mathf.Abs(fTan0);
                    fTan1 = Mathf.Abs(fTan1);
                    // Wedges 1, 2, 5 and 6 lie within 45° of the horizontal axis, so they end on a
                    // left or right side: x is fixed and y = centre ± len·|tan|, with |tan| ≤ 1,
                    // so the point stays on that side.
                    if (1 == index || 2 == index || 5 == index || 6 == index)
                    {
                        // In wedges 1 and 6 the boundary points lie on the minus-y side of the
                        // centre, so the offsets are negated.
                        if (1 == index || 6 == index)
                        {
                            fTan0 = -fTan0;
                            fTan1 = -fTan1;
                        }
                        triAdd.vet0.Set(center.x, center.y, 0.5f);
                        triAdd.vet1.Set(drawPoints[index].x, center.y + len * fTan0, 0.5f);
                        triAdd.vet2.Set(drawPoints[n2].x, center.y + len * fTan1, 0.5f);

                        triAdd.uv0.Set(v2UiCenter.x, v2UiCenter.y);
                        // The same offsets, scaled to half the UV height, keep texture and
                        // geometry aligned. The UV height is negative, so the direction of v is
                        // flipped the same way as the screen y.
                        triAdd.uv1.Set(uiPoints[index].x, v2UiCenter.y + 0.5f * rtUI.height * fTan0);
                        triAdd.uv2.Set(uiPoints[n2].x, v2UiCenter.y + 0.5f * rtUI.height * fTan1);
                    }
                    else
                    {
                        // Wedges 0, 3, 4 and 7 lie within 45° of the vertical axis, so they end on
                        // the top or bottom: y is fixed and x = centre ± len/|tan|. Here |tan| ≥
                        // 1, so the division never hits zero. Wedges 4 and 7 take the minus-x
                        // side.
                        if (4 == index || 7 == index)
                        {
                            fTan0 = -fTan0;
                            fTan1 = -fTan1;
                        }
                        triAdd.vet0.Set(center.x, center.y, 0.5f);
                        triAdd.vet1.Set(center.x + len / fTan0, drawPoints[index].y, 0.5f);
                        triAdd.vet2.Set(center.x + len / fTan1, drawPoints[n2].y, 0.5f);

                        triAdd.uv0.Set(v2UiCenter.x, v2UiCenter.y);
                        triAdd.uv1.Set(v2UiCenter.x + 0.5f * rtUI.width / fTan0, uiPoints[index].y);
                        triAdd.uv2.Set(v2UiCenter.x + 0.5f * rtUI.width / fTan1, uiPoints[n2].y);
                    }
                    listResult.Add(triAdd);
                    continue;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a scaled, rotated and optionally mirrored quad around center as two triangles and
        /// appends them. Returns false only for a null texture.
        /// </summary>
        public static bool GetDrawVerteies(ref BetterList<triData> listResult, Vector2 center, Texture2D texture, Rect rtImageArea, Vector2 v2Scale,
            float fRotate, bool mirror, float alpha)
        {
            if (null == texture)
            {
                return false;
            }

            float width = 0.5f * v2Scale.x * rtImageArea.width;
            float height = 0.5f * v2Scale.y * rtImageArea.height;

            Vector3 euler = Vector3.zero;
            // The z angle rotates in the screen plane. Unity applies z before y, so the 180° turn
            // about y then flips x, mirroring the rotated quad about its centre.
            euler.Set(0f, mirror ? 180f : 0f, fRotate);
            Quaternion qRotate = Quaternion.Euler(euler);
            euler.Set(center.x, center.y, 0f);
            // The translation moves the rotated corners from local space, around the origin, to
            // center.
            Matrix4x4 m4Trans = Matrix4x4.TRS(euler, qRotate, Vector3.one);

            Vector3 LT = Vector3.zero;
            LT.x = -width;
            LT.y = -height;
            // z is forced back to 0.5 after the transform, because the 180° y rotation used for
            // mirroring negates z.
            LT = m4Trans.MultiplyPoint3x4(LT);
            LT.z = 0.5f;

            Vector3 LB = Vector3.zero;
            LB.x = -width;
            LB.y = height;
            LB = m4Trans.MultiplyPoint3x4(LB);
            LB.z = 0.5f;

            Vector3 RT = Vector3.zero;
            RT.x = width;
            RT.y = -height;
            RT = m4Trans.MultiplyPoint3x4(RT);
            RT.z = 0.5f;

            Vector3 RB = Vector3.zero;
            RB.x = width;
            RB.y = height;
            RB = m4Trans.MultiplyPoint3x4(RB);
            RB.z = 0.5f;

            Rect rtUIArea = GetUIRect(texture, rtImageArea);
            triData triAdd;

            // The triangles are (LT, LB, RT) and (LB, RT, RB); their UVs are the corners of the
            // image area, with yMax being the bottom row.
            triAdd = new triData();
            triAdd.alpha = alpha;
            triAdd.vet0 = LT;
            triAdd.vet1 = LB;
            triAdd.vet2 = RT;
            triAdd.uv0.Set(rtUIArea.x, rtUIArea.y);
            triAdd.uv1.Set(rtUIArea.x, rtUIArea.yMax);
            triAdd.uv2.Set(rtUIArea.xMax, rtUIArea.y);
            listResult.Add(triAdd);

            triAdd = new triData();
            triAdd.alpha = alpha;
            triAdd.vet0 = LB;
            triAdd.vet1 = RT;
            triAdd.vet2 = RB;
            triAdd.uv0.Set(rtUIArea.x, rtUIArea.yMax);
            triAdd.uv1.Set(rtUIArea.xMax, rtUIArea.y);
            triAdd.uv2.Set(rtUIArea.xMax, rtUIArea.yMax);
            listResult.Add(triAdd);

            return true;
        }


        /// <summary>
        /// Bends the image area into an arc band, made of quads split into two triangles each, and
        /// appends them. Returns false only for a null texture.
        /// </summary>
        public static bool GetDrawVerteiesRing(ref BetterList<triData> listResult, Vector2 center, float fRadius, Texture2D texture,
            Rect rtImageArea, float alpha, float fScale, float angleCenter, float angleRange)
        {
            if (null == texture)
            {
                return false;
            }

            fRadius *= fScale;
            // Insets the sampled area by one pixel on the left and on the right before converting
            // it to texture coordinates.
            rtImageArea.x += 1f;
            rtImageArea.width -= 2f;
            Rect rtUIArea = GetUIRect(texture, rtImageArea);
            // Despite the names, minU and maxV are the horizontal UV limits, and minV and maxU are
            // the UVs of the image area's first and last pixel rows.
            float minU = rtUIArea.x;
            float maxV = rtUIArea.xMax;
            float minV = rtUIArea.yMin;
            float maxU = rtUIArea.yMax;

            // The second radius is outside the first: the ring's thickness is the image height
            // times the scale.
            float fInnerRadius = fRadius + fScale * rtImageArea.height;
            // The segment size in degrees depends on the quality setting; coarser segments mean
            // fewer triangles.
            float step = 5;
            if (false == CAppOSHelp.IsHighQuality())
            {
                step = 8;
            }
            // Example: a range of 360 gives 72 segments at 5° or 45 at 8°, and a range of 30 at 8°
            // rounds 3.75 up to 4 segments of 7.5°. If count is 0 the loop does not run and
            // nothing is added.
            int count = Mathf.RoundToInt(angleRange / step);
            float stepSpace = Mathf.Deg2Rad * angleRange / count;
            // Angles run from centre − range/2 upward, in radians.
            float startAngle = Mathf.Deg2Rad * (angleCenter - 0.5f * angleRange);
            for (int i = 0; i < count; ++i)
            {
                float tmpAngle = startAngle + stepSpace * i;
                float tmp = startAngle + stepSpace * (i + 1);
                // u moves across the image area in proportion to the segment index, so the image's
                // width is spread evenly along the arc.
                float u0 = Mathf.Lerp(minU, maxV, (float)i / (float)count);
                float u1 = Mathf.Lerp(minU, maxV, (float)(i + 1) / (float)count);
                float sin0 = Mathf.Sin(tmpAngle);
                float cos0 = Mathf.Cos(tmpAngle);
                float sin1 = Mathf.Sin(tmp);
                float cos1 = Mathf.Cos(tmp);

                // Subtracting sin moves y upward on a screen whose y points down, so increasing
                // angles turn counterclockwise as seen. vet0 and vet2 lie on the first radius, and
                // vet1 and vet3 on the outer one.
                Vector3 vet0 = new Vector3(center.x + cos0 * fRadius, center.y - sin0 * fRadius, 0.5f);
                Vector3 vet1 = new Vector3(center.x + cos0 * fInnerRadius, center.y - sin0 * fInnerRadius, 0.5f);
                Vector3 vet2 = new Vector3(center.x + cos1 * fRadius, center.y - sin1 * fRadius, 0.5f);
                Vector3 vet3 = new Vector3(center.x + cos1 * fInnerRadius, center.y - sin1 * fInnerRadius, 0.5f);
                triData triAdd;

                // The first triangle joins the two segment edges on the first radius with the
                // outer point at the start. The second fills the rest of the quad. The v value at
                // the first radius is minV, and at the outer radius it is maxU.
                triAdd = new triData();
                triAdd.alpha = alpha;
                triAdd.vet0 = vet0;
                triAdd.vet1 = vet1;
                triAdd.vet2 = vet2;
                triAdd.uv0.Set(u0, minV);
                triAdd.uv1.Set(u0, maxU);
                triAdd.uv2.Set(u1, minV);
                listResult.Add(triAdd);

                triAdd = new triData();
                triAdd.alpha = alpha;
                triAdd.vet0 = vet1;
                triAdd.vet1 = vet2;
                triAdd.vet2 = vet3;
                triAdd.uv0.Set(u0, maxU);
                triAdd.uv1.Set(u1, minV);
                triAdd.uv2.Set(u1, maxU);
                listResult.Add(triAdd);
            }//for(int i=0; i<count; ++i)

            return true;
        }

        /// <summary>
        /// Uniform-scale, unmirrored form of the quad-corner builder.
        /// </summary>
        public static Vector3[] GetDrawVerteies(Vector2 center, Texture2D texture, Rect rtImageArea, float fScale, float fRotate)
        {
            Vector2 v2Scale = new Vector2(fScale, fScale);
            return GetDrawVerteies(center, texture, rtImageArea, v2Scale, fRotate, false);
        }

        /// <summary>
        /// Returns the four rotated corners in the order top-left, bottom-left, top-right,
        /// bottom-right, relative to the unrotated quad, or null for a null texture.
        /// </summary>
        public static Vector3[] GetDrawVerteies(Vector2 center, Texture2D texture, Rect rtImageArea, Vector2 v2Scale,
            float fRotate, bool mirror)
        {
            if (null == texture)
            {
                return null;
            }

            float width = 0.5f * v2Scale.x * rtImageArea.width;
            float height = 0.5f * v2Scale.y * rtImageArea.height;
            Vector3[] verteies = new Vector3[4];
            // The mirror and rotation work as in the triangle-list overload: the in-plane rotation
            // is in degrees, and the 180° y turn flips x.
            Quaternion qRotate = Quaternion.Euler(new Vector3(0f, mirror ? 180f : 0f, fRotate));
            Matrix4x4 m4Trans = Matrix4x4.TRS(new Vector3(center.x, center.y, 0f), qRotate, Vector3.one);

            verteies[0].x = -width;
            verteies[0].y = -height;
            verteies[0] = m4Trans.MultiplyPoint3x4(verteies[0]);
            verteies[0].z = 0.5f;

            verteies[1].x = -width;
            verteies[1].y = height;
            verteies[1] = m4Trans.MultiplyPoint3x4(verteies[1]);
            verteies[1].z = 0.5f;

            verteies[2].x = width;
            verteies[2].y = -height;
            verteies[2] = m4Trans.MultiplyPoint3x4(verteies[2]);
            verteies[2].z = 0.5f;

            verteies[3].x = width;
            verteies[3].y = height;
            verteies[3] = m4Trans.MultiplyPoint3x4(verteies[3]);
            verteies[3].z = 0.5f;

            return verteies;
        }


        /// <summary>
        /// Converts a pixel area, with y counted from the top, to texture coordinates with a
        /// negative height. Example: on a 256×128 texture, area (64,32,128,64) gives x 0.25, y
        /// 0.75, width 0.5 and height −0.5, so the bottom row maps to v 0.25. A null texture gives
        /// an all-zero rectangle.
        /// </summary>
        public static Rect GetUIRect(Texture2D texture, Rect rtImageArea)
        {
            Rect rtUIArea = new Rect();

            if (null != texture)
            {
                rtUIArea.x = rtImageArea.x / texture.width;
                rtUIArea.y = 1f - rtImageArea.y / texture.height;
                rtUIArea.width = rtImageArea.width / texture.width;
                rtUIArea.height = -rtImageArea.height / texture.height;
            }

            return rtUIArea;
        }

        /// <summary>
        /// UV rectangle (0,1,1,−1) samples the whole texture with the same vertical flip that
        /// GetUIRect applies.
        /// </summary>
        private static bool _DrawImageShader(Vector3[] verteies, Texture2D texture, float fAlpha = 1f)
        {
            Rect rtUIArea = new Rect();
            rtUIArea.x = 0f;
            rtUIArea.y = 1f;
            rtUIArea.width = 1f;
            rtUIArea.height = -1f;
            return _DrawImageShader(verteies, texture, rtUIArea, fAlpha);
        }

        /// <summary>
        /// Wraps a single quad into the array form, with one UV rectangle and one alpha for its
        /// four vertices.
        /// </summary>
        private static bool _DrawImageShader(Vector3[] verteies, Texture2D texture, Rect rtUIArea, float fAlpha = 1f)
        {
            Rect[] rtAreas = new Rect[1];
            rtAreas[0] = rtUIArea;
            float[] alphaS = new float[1];
            alphaS[0] = fAlpha;
            return _DrawImageShader(verteies, texture, rtAreas, alphaS);
        }

        /// <summary>
        /// Sends a triangle list for one texture to the UI container. Returns false for a null
        /// texture, an empty list or a missing container. Once the container is found it returns
        /// true, even if GetImagePtr gives no widget and nothing is pushed.
        /// </summary>
        private static bool _DrawImageShader(Texture2D texture, BetterList<triData> arrayTris)
        {
            if (null == texture || null == arrayTris || 0 == arrayTris.size)
            {
                return false;
            }

            UnityEngine.Camera cam = CRoot.GetInstance().GetCamera().GetUICamera();
            DMUIContainer uiRoot = (null != cam ? cam.GetComponent<DMUIContainer>() : null);
            if (null == uiRoot)
            {
                return false;
            }

            // Maps screen pixels to −1..1 with y flipped. Example: on 800×600, the point (400,150)
            // becomes (0, 0.5).
            float xRate = 2f / Screen.width;
            float yRate = 2f / Screen.height;

            BetterList<Vector3> buf0 = null;
            BetterList<Vector2> buf1 = null;
            BetterList<Color> buf2 = null;
            BetterList<int> indices = null;

            // The container supplies the widget and the buffers through the ref parameters; the
            // buffers are only used when a widget comes back.
            DMUIWidget widgetImage = uiRoot.GetImagePtr(texture, ref buf0, ref buf1, ref buf2, ref indices);
            if (null != widgetImage)
            {
                for (int i = 0; i < arrayTris.size; ++i)
                {
                    float alpha = arrayTris[i].alpha;

                    buf0.Add(new Vector3(arrayTris[i].vet0.x * xRate - 1f, 1f - arrayTris[i].vet0.y * yRate, 0.5f));
                    buf1.Add(arrayTris[i].uv0);
                    buf2.Add(new Color(1f, 1f, 1f, alpha));

                    buf0.Add(new Vector3(arrayTris[i].vet1.x * xRate - 1f, 1f - arrayTris[i].vet1.y * yRate, 0.5f));
                    buf1.Add(arrayTris[i].uv1);
                    buf2.Add(new Color(1f, 1f, 1f, alpha));

                    buf0.Add(new Vector3(arrayTris[i].vet2.x * xRate - 1f, 1f - arrayTris[i].vet2.y * yRate, 0.5f));
                    buf1.Add(arrayTris[i].uv2);
                    buf2.Add(new Color(1f, 1f, 1f, alpha));

                    // Vertices are added three per triangle with no sharing, so triangle i uses
                    // indices 3i, 3i+1 and 3i+2.
                    indices.Add(3 * i + 0);
                    indices.Add(3 * i + 1);
                    indices.Add(3 * i + 2);
                }

                uiRoot.PushImage(widgetImage, texture, buf0, buf1, buf2, indices);
            }//if(null != widgetImage)

            return true;
        }

        /// <summary>
        /// Sends quads, with four vertices per UV rectangle and per alpha. The vertex count must be
        /// at least 4 and equal four times each array's length, or nothing is drawn and false is
        /// returned.
        /// </summary>
        private static bool _DrawImageShader(Vector3[] verteies, Texture2D texture, Rect[] rtUIAreas, float[] fAlphaS)
        {
            if (null == texture || null == verteies || null == fAlphaS || 4 > verteies.Length ||
                4 * rtUIAreas.Length != verteies.Length || 4 * fAlphaS.Length != verteies.Length)
            {
                return false;
            }

            UnityEngine.Camera cam = CRoot.GetInstance().GetCamera().GetUICamera();
            DMUIContainer uiRoot = (null != cam ? cam.GetComponent<DMUIContainer>() : null);
            if (null == uiRoot)
            {
                return false;
            }

            BetterList<Vector3> buf0 = null;
            BetterList<Vector2> buf1 = null;
            BetterList<Color> buf2 = null;
            BetterList<int> indices = null;

            DMUIWidget widgetImage = uiRoot.GetImagePtr(texture, ref buf0, ref buf1, ref buf2, ref indices);
            if (null != widgetImage)
            {
                // UVs and colours are added per quad in the same corner order as the vertices:
                // top-left, bottom-left, top-right, bottom-right.
                for (int i = 0; i < rtUIAreas.Length; ++i)
                {
                    Rect rtUIArea = rtUIAreas[i];
                    float alpha = fAlphaS[i];

                    buf1.Add(new Vector2(rtUIArea.x, rtUIArea.y));
                    buf2.Add(new Color(1f, 1f, 1f, alpha));
                    buf1.Add(new Vector2(rtUIArea.x, rtUIArea.yMax));
                    buf2.Add(new Color(1f, 1f, 1f, alpha));
                    buf1.Add(new Vector2(rtUIArea.xMax, rtUIArea.y));
                    buf2.Add(new Color(1f, 1f, 1f, alpha));
                    buf1.Add(new Vector2(rtUIArea.xMax, rtUIArea.yMax));
                    buf2.Add(new Color(1f, 1f, 1f, alpha));

                    // Each quad becomes the triangles (0,1,2) and (2,1,3) of its own four
                    // vertices.
                    indices.Add(4 * i);
                    indices.Add(4 * i + 1);
                    indices.Add(4 * i + 2);
                    indices.Add(4 * i + 2);
                    indices.Add(4 * i + 1);
                    indices.Add(4 * i + 3);
                }//for(int i=0; i<rtUIAreas.Length; ++i)

                // Positions are appended after the per-quad data, using the same pixel-to-−1..1
                // mapping with y flipped as the triangle-list path.
                float xRate = 2f / Screen.width;
                float yRate = 2f / Screen.height;
                Vector3 tmpVet = Vector3.zero;
                for (int i = 0; i < verteies.Length; ++i)
                {
                    tmpVet.x = verteies[i].x * xRate - 1f;
                    tmpVet.y = 1f - verteies[i].y * yRate;
                    tmpVet.z = 0.5f;
                    buf0.Add(tmpVet);
                }

                uiRoot.PushImage(widgetImage, texture, buf0, buf1, buf2, indices);
            }//if(null != widgetImage)

            return true;
        }


    }
}
