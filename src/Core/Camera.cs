/*
 * Keeps 2D camera state and animates it. Camera2D maps document to screen pixels as (d - view) *
 * scale + screen and back; once a DocumentElement is bound, it writes each property change into
 * that element as text and reloads all values from it on binding. CameraManager is one shared list
 * of cameras with a target; Next and Prev find the camera nearest a given one and step to its
 * neighbour, wrapping around. CameraController drives one assigned Camera2D, either jumping to
 * another camera's pose or interpolating scale and view across repeated UpdateCamera calls.
 */
using System.Collections.Generic;

namespace BRADANIX.Core
{
    public class Camera2D
    {
        #region Method
        /// <summary>
        /// Screen and document fields keep their default of 0, and with no element bound the
        /// setters write nowhere.
        /// </summary>
        public Camera2D()
        {
            _viewScale = 1.0f;
            _viewX = _viewY = 0.0f;
        }
        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the same DocumentElement, so setting a
        /// property on the copy rewrites that element too.
        /// </summary>
        public Camera2D Duplicate()
        {
            return (Camera2D)MemberwiseClone();
        }

        /// <summary>
        /// The result is truncated to int. Example: ViewX 100, ViewScale 2 and ScreenX 400 map
        /// document x 150 to (150 - 100) * 2 + 400 = 500.
        /// </summary>
        public int ConvertDocumentToScreenX(float x)
        {
            return (int)((x - _viewX) * _viewScale + _screenX);
        }

        public int ConvertDocumentToScreenY(float y)
        {
            return (int)((y - _viewY) * _viewScale + _screenY);
        }

        /// <summary>
        /// Inverse of the document-to-screen mapping, also truncated: with the same values, screen
        /// 500 gives (500 - 400) / 2 + 100 = 150.
        /// </summary>
        public int ConvertScreenToDocumentX(float x)
        {
            return (int)((x - _screenX) / _viewScale + _viewX);
        }

        public int ConvertScreenToDocumentY(float y)
        {
            return (int)((y - _screenY) / _viewScale + _viewY);
        }
        #endregion

        #region Property
        /// <summary>
        /// Each setter stores the field and, with an element bound, writes the value under a key
        /// equal to the property name using ToString in the current culture; the Element setter
        /// reads it back with float.Parse in that culture.
        /// </summary>
        public float ViewX
        {
            set
            {
                _viewX = value;
                if (_element != null)
                {
                    _element["ViewX"] = _viewX.ToString();
                }
            }
            get
            {
                return _viewX;
            }
        }
        public float ViewY
        {
            set
            {
                _viewY = value;
                if (_element != null)
                {
                    _element["ViewY"] = _viewY.ToString();
                }
            }
            get
            {
                return _viewY;
            }
        }
        public float ViewScale
        {
            set
            {
                _viewScale = value;
                if (_element != null)
                {
                    _element["ViewScale"] = _viewScale.ToString();
                }
            }
            get
            {
                return _viewScale;
            }
        }

        public float ScreenX
        {
            set
            {
                _screenX = value;
                if (_element != null)
                {
                    _element["ScreenX"] = _screenX.ToString();
                }
            }
            get
            {
                return _screenX;
            }
        }
        public float ScreenY
        {
            set
            {
                _screenY = value;
                if (_element != null)
                {
                    _element["ScreenY"] = _screenY.ToString();
                }
            }
            get
            {
                return _screenY;
            }
        }

        public float DocumentX0
        {
            set
            {
                _documentX0 = value;
                if (_element != null)
                {
                    _element["DocumentX0"] = _documentX0.ToString();
                }
            }
            get
            {
                return _documentX0;
            }
        }
        public float DocumentY0
        {
            set
            {
                _documentY0 = value;
                if (_element != null)
                {
                    _element["DocumentY0"] = _documentY0.ToString();
                }
            }
            get
            {
                return _documentY0;
            }
        }

        public float DocumentX1
        {
            set
            {
                _documentX1 = value;
                if (_element != null)
                {
                    _element["DocumentX1"] = _documentX1.ToString();
                }
            }
            get
            {
                return _documentX1;
            }
        }
        public float DocumentY1
        {
            set
            {
                _documentY1 = value;
                if (_element != null)
                {
                    _element["DocumentY1"] = _documentY1.ToString();
                }
            }
            get
            {
                return _documentY1;
            }
        }

        /// <summary>
        /// Binding an element loads every value from it; a missing key yields 0, but a missing
        /// ViewScale yields 1.
        /// </summary>
        public DocumentElement Element
        {
            set
            {
                _element = value; 
                // Values go into the fields directly, bypassing the setters, so loading writes
                // nothing back. A null element throws here, and so does text that float.Parse
                // cannot read.
                _viewScale = float.Parse(_element.GetProperty("ViewScale", "1"));
                _viewX = float.Parse(_element.GetProperty("ViewX", "0"));
                _viewY = float.Parse(_element.GetProperty("ViewY", "0"));

                _screenX = float.Parse(_element.GetProperty("ScreenX", "0"));
                _screenY = float.Parse(_element.GetProperty("ScreenY", "0"));

                _documentX0 = float.Parse(_element.GetProperty("DocumentX0", "0"));
                _documentY0 = float.Parse(_element.GetProperty("DocumentY0", "0"));

                _documentX1 = float.Parse(_element.GetProperty("DocumentX1", "0"));
                _documentY1 = float.Parse(_element.GetProperty("DocumentY1", "0"));

            }
            get
            {
                return _element;
            }
        }

        float _viewX;
        float _viewY;
        float _viewScale;
        float _screenX;
        float _screenY;

        float _documentX0;
        float _documentY0;
        float _documentX1;
        float _documentY1;

        /// <summary>
        /// While null, property changes stay in memory only.
        /// </summary>
        DocumentElement _element;

        #endregion
    }

    public class CameraManager
    {
        #region Method
        public CameraManager()
        {
            _cameraList = new List<Camera2D>();
        }

        public void Add(Camera2D camera2D)
        {
            _cameraList.Add(camera2D);
        }

        public void Remove(Camera2D camera2D)
        {
            _cameraList.Remove(camera2D);
        }

        /// <summary>
        /// Matches by value rather than by reference: returns the first camera whose view offset,
        /// scale and screen anchor all equal the given one's exactly, or null. Document corners are
        /// not compared.
        /// </summary>
        public Camera2D Find(Camera2D camera2D)
        {
            foreach (Camera2D p in _cameraList)
            {
                if (camera2D.ViewX == p.ViewX &&
                    camera2D.ViewY == p.ViewY &&
                    camera2D.ViewScale == p.ViewScale &&
                    camera2D.ScreenX == p.ScreenX &&
                    camera2D.ScreenY == p.ScreenY)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// Compares cameras by the document point each shows at screen pixel (0, 0), using squared
        /// distance. The closest wins; on an exact tie a later camera replaces the pick only if its
        /// ViewScale is larger, so equal scales keep the earlier one. An empty list gives null.
        /// </summary>
        public Camera2D FindNear(Camera2D camera2D)
        {
            Camera2D nearCameraPos = null;
            float minDiffLengthSquared = float.MaxValue;
            float minViewScale = float.MaxValue;

            float currentPlanX = camera2D.ConvertScreenToDocumentX(0);
            float currentPlanY = camera2D.ConvertScreenToDocumentY(0);
            foreach (Camera2D p in _cameraList)
            {
                float pPlanX = p.ConvertScreenToDocumentX(0);
                float pPlanY = p.ConvertScreenToDocumentY(0);

                float diffPlanX = pPlanX - currentPlanX;
                float diffPlanY = pPlanY - currentPlanY;

                float diffPlanLength = diffPlanX * diffPlanX + diffPlanY * diffPlanY;

                if (diffPlanLength == minDiffLengthSquared)
                {
                    if (nearCameraPos != null)
                    {
                        // diffPlanLength同じならカメラの拡大率で比較
                        if (minViewScale < p.ViewScale)
                        {
                            nearCameraPos = p;
                            minDiffLengthSquared = diffPlanLength;
                            minViewScale = p.ViewScale;
                        }
                    }
                    else
                    {
                        nearCameraPos = p;
                        minDiffLengthSquared = diffPlanLength;
                        minViewScale = p.ViewScale;
                    }
                }
                else
                {
                    if (diffPlanLength < minDiffLengthSquared)
                    {
                        nearCameraPos = p;
                        minDiffLengthSquared = diffPlanLength;
                        minViewScale = p.ViewScale;
                    }
                }
            }

            return nearCameraPos;
        }

        /// <summary>
        /// Uses the same value test as Find, so when cameras share all five values the first one's
        /// index is returned; -1 means no match.
        /// </summary>
        public int GetCameraIndex(Camera2D camera2D)
        {
            int foundIndex = -1;
            int index = 0;
            foreach (Camera2D p in _cameraList)
            {
                if (camera2D.ViewX == p.ViewX &&
                    camera2D.ViewY == p.ViewY &&
                    camera2D.ViewScale == p.ViewScale &&
                    camera2D.ScreenX == p.ScreenX &&
                    camera2D.ScreenY == p.ScreenY)
                {
                    foundIndex = index;
                    break;
                }
                ++index;
            }

            return foundIndex;
        }

        /// <summary>
        /// Sets only TargetCamera2D; the passed camera is not moved. Example: with 3 cameras and
        /// the nearest at index 2, the index becomes 3 % 3 = 0.
        /// </summary>
        public void Next(Camera2D currentCamera2D)
        {
            if (_cameraList.Count == 0) // no camera
            {
                TargetCamera2D = null;
                return;
            }

            Camera2D nearCamera2D = FindNear(currentCamera2D);

            int index = GetCameraIndex(nearCamera2D);
            // An unmatched nearest camera counts as index 0, so Next then picks index 1 and Prev
            // picks the last camera.
            if (index == -1)
            {
                index = 0;
            }

            // next
            index++;
            index %= _cameraList.Count;

            TargetCamera2D = _cameraList[index];
        }
        public void Prev(Camera2D currentCamera2D)
        {
            if (_cameraList.Count == 0) // no camera
            {
                TargetCamera2D = null;
                return;
            }

            Camera2D nearCamera2D = FindNear(currentCamera2D);

            int index = GetCameraIndex(nearCamera2D);
            if (index == -1)
            {
                index = 0;
            }

            // prev
            index += _cameraList.Count;
            // Count is added first so the index never goes negative: with 3 cameras, index 0
            // becomes 3, then 2, and 2 % 3 = 2.
            index--;
            index %= _cameraList.Count;

            TargetCamera2D = _cameraList[index];
        }
        #endregion

        #region Field
        public IList<Camera2D> _cameraList;

        /// <summary>
        /// Set by Next and Prev; null after either runs on an empty list.
        /// </summary>
        public Camera2D TargetCamera2D;
        #endregion


        #region Property
        public static CameraManager Instance
        {
            get
            {
                return _instance;
            }
        }

        private static CameraManager _instance = new CameraManager();
        #endregion
    }

    public class CameraController
    {
        #region Method
        public CameraController()
        {
            // camera2D must be assigned before ChangeCenter, SetCameraPosition or ExecAnimation,
            // since each of them dereferences it.
            _isAnimating = false;
        }

        public Camera2D camera2D { get; set; }
        public bool IsAnimating()
        {
            return _isAnimating;
        }

        /// <summary>
        /// Moves the screen anchor and shifts the view by the same distance in document units,
        /// which keeps the document-to-screen mapping but makes later scale changes pivot on the
        /// new point. Example: scale 2 and a 100 px move raise ViewX by 50, and (d - (ViewX + 50))
        /// * 2 + (ScreenX + 100) equals (d - ViewX) * 2 + ScreenX.
        /// </summary>
        public void ChangeCenter(float newScreenCenterX, float newScreenCenterY)
        {
            float ddx = newScreenCenterX - camera2D.ScreenX;
            float ddy = newScreenCenterY - camera2D.ScreenY;

            camera2D.ViewX += ddx / camera2D.ViewScale;
            camera2D.ViewY += ddy / camera2D.ViewScale;

            camera2D.ScreenX += ddx;
            camera2D.ScreenY += ddy;
        }
        /// <summary>
        /// ChangeCenter runs while the old scale is still set, to adopt the target's screen anchor;
        /// its view change is then overwritten, so the camera ends with the target's anchor, scale
        /// and view.
        /// </summary>
        public void SetCameraPosition(Camera2D nextPosture)
        {
            ChangeCenter(nextPosture.ScreenX, nextPosture.ScreenY);
            camera2D.ViewScale = nextPosture.ViewScale;
            camera2D.ViewX = nextPosture.ViewX;
            camera2D.ViewY = nextPosture.ViewY;
        }

        public void ExecAnimation(float time, Camera2D nextPosture)
        {


            _scalecenterx = nextPosture.ScreenX;
            _scalecentery = nextPosture.ScreenY;

            ChangeCenter(_scalecenterx, _scalecentery);

            // Start values are taken after ChangeCenter, so interpolation begins from the
            // pivot-adjusted view. The target is held by reference, so changes to it during the
            // animation are followed.
            _startScale = camera2D.ViewScale;
            _startScrollX = camera2D.ViewX;
            _startScrollY = camera2D.ViewY;

            _nextPosture = nextPosture;
            _isAnimating = true;

            _time = time;
            _current = 0.0f;
        }

        /// <summary>
        /// Each call advances elapsed time by deltaTime, clamped to the duration, and interpolates
        /// by t = elapsed / duration. Example: duration 1 and delta 0.4 give t = 0.4, 0.8 and 1.0;
        /// the call after that sets the target values exactly and ends the animation.
        /// </summary>
        public void UpdateCamera(
            float deltaTime
            )
        {
            // Checking before advancing also covers a duration of 0: elapsed starts at 0 and
            // equals it, so the first call snaps to the target without dividing by zero.
            if (_isAnimating && _current == _time)
            {
                if (_nextPosture != null)
                {
                    camera2D.ViewScale = _nextPosture.ViewScale;
                    camera2D.ViewX = _nextPosture.ViewX;
                    camera2D.ViewY = _nextPosture.ViewY;
                }
                _isAnimating = false;
            };

            if (!_isAnimating)
            {
                return;
            }

            _current += deltaTime;

            // Clamping lets elapsed reach the duration exactly, which the equality check above
            // needs.
            _current = (_current < _time) ? _current : _time;

            float t = _current / _time;

            if (_nextPosture != null)
            {
                camera2D.ViewScale = _startScale + t * (_nextPosture.ViewScale - _startScale);
                camera2D.ViewX = _startScrollX + t * (_nextPosture.ViewX - _startScrollX);
                camera2D.ViewY = _startScrollY + t * (_nextPosture.ViewY - _startScrollY);
            }
        }
        #endregion

        #region Field
        bool _isAnimating;
        private Camera2D _nextPosture;

        float _time;
        float _current;

        float _startScale;
        float _startScrollX;
        float _startScrollY;

        float _scalecenterx;
        float _scalecentery;

        #endregion
    }
}
