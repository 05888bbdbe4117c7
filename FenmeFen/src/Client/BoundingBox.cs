/*
 * Keeps the latest on-screen box for each VCA object id and removes boxes that stop being
 * refreshed. insert adds or refreshes a box in a concurrent dictionary keyed by object id, and it
 * stores the image viewer add-on it is given. A timer started in the constructor fires every 600
 * ms on a pool thread. Each tick drops boxes that are at least 600 ms old and clears their
 * overlays on the UI thread through the stored add-on. query_with_point finds the box under a
 * point, and Clear, Close and ClearObjectIdOverlays reset the stored boxes or the drawn overlays.
 */
using System;
using System.Timers;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using System.Text;
using System.Collections.Generic;
using System.Collections.Concurrent;


namespace FenmeFen.Client
{
    /// <summary>
    /// Box is a value type, so a Box read from the dictionary is a copy, and changing it leaves the
    /// stored entry as it was.
    /// </summary>
    public struct Box
    {
        public double _x1;
        public double _y1;
        public double _x2;
        public double _y2;
        public int _object_id; /* object_id number from VCA */
        /// <summary>
        /// OnTimerExpire measures the box's age from this value against DateTime.UtcNow.
        /// </summary>
        public DateTime _timeStamp;

        public Box(double x1, double y1, double x2, double y2, int obj_id, DateTime timeStamp)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
            _object_id = obj_id;
            _timeStamp = timeStamp;
        }
        public Box(double x1, double y1, double x2, double y2, double cg_x, double cg_y, int obj_id, DateTime timeStamp)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
            _object_id = obj_id;
            _timeStamp = timeStamp;
        }
        public override string ToString()
        {
            return "x1, y1, x2, y2 " + this._x1.ToString() + " " + this._y1.ToString() + " " + this._x2.ToString() + " " + this._y2.ToString() + "Object Id " + this._object_id.ToString();
        }
    }

    /* This class is used for managing the Bounding Boxes for the Metadata Analytics Plugin
     *  co-ordinates are in relative scale. No checking has been added here */
    internal class BoundingBox
    {
        private Timer _box_update_timer;
        /// <summary>
        /// This value is both the timer interval and the maximum age, so a box lasts between 600 ms
        /// and about 1200 ms after its last refresh. For example, with ticks at 600 and 1200, a box
        /// refreshed at t=100 is 500 ms old at the first tick and kept, then 1100 ms old at the
        /// second and removed.
        /// </summary>
        private const int HOLD_TIME = 600; // milliseconds

        //Container for the bounding box coordinates
        ConcurrentDictionary<int, Box> _dict_of_boxes = new ConcurrentDictionary<int, Box>();
        /// <summary>
        /// Set on each insert; the timer handler uses it to clear the overlays of expired boxes.
        /// </summary>
        VideoOS.Platform.Client.ImageViewerAddOn _addOn;
        public BoundingBox()
        {
            /* Start a timer here */
            _box_update_timer = new Timer(HOLD_TIME);
            _box_update_timer.Elapsed += OnTimerExpire;
            _box_update_timer.Enabled = true;
        }

        /* This function removes all the lines displayed.
         */
        public void ClearObjectIdOverlays(VideoOS.Platform.Client.ImageViewerAddOn addOn)
        {
            using (var enumerator = _dict_of_boxes.GetEnumerator())
            {
                while(enumerator.MoveNext()) {
                    var tmp = enumerator.Current;
                    // tmp is declared inside the loop, so each queued delegate clears its own key
                    // even though it runs later on the UI thread.
                    ClientControl.Instance.CallOnUiThread(delegate ()
                    {
                        addOn.ClearOverlay(tmp.Key);
                    });
                }
                
            }
        }

        /* Enable the Clearing of the Object */
        public void Enable()
        {
            if (!_box_update_timer.Enabled)
                _box_update_timer.Enabled = true;
        }

        public void Close()
        {
            /* Just close/stop the timer */
            _box_update_timer.Enabled = false;
            _box_update_timer.Dispose();
            // The lock only excludes other code that locks the dictionary, which is Clear and the
            // timer handler; insert and the queries rely on the dictionary's own thread safety.
            lock (_dict_of_boxes)
            {
                _dict_of_boxes.Clear();
            }
           
        }

        public void Clear()
        {
            lock(_dict_of_boxes)
            {
                _dict_of_boxes.Clear();
            }
        }

        /* on timer expired function */
        private void OnTimerExpire(Object source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                lock (_dict_of_boxes)
                {
                    foreach (KeyValuePair<int, Box> temp in _dict_of_boxes)
                    {
                        if (DateTime.UtcNow.Subtract(temp.Value._timeStamp).TotalMilliseconds >= HOLD_TIME)
                        {
                            Box tmpBoundingBox;
                            // ConcurrentDictionary allows removal during enumeration, so the loop
                            // goes on without an exception.
                            _dict_of_boxes.TryRemove(temp.Key, out tmpBoundingBox);
                            // The removed copy's _object_id equals its key, because insert never
                            // changes the id of a stored box.
                            ClientControl.Instance.CallOnUiThread(delegate () { _addOn.ClearOverlay(tmpBoundingBox._object_id); });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, BCA_Definition.StaticName + LoggingLevel.LOG_BB, "Exception while trying to remove expired entry" + ex.ToString(), null);
            }
        }

        /* insert a new element  - or update an old element */
        public void insert(Box box_to_insert, VideoOS.Platform.Client.ImageViewerAddOn addon)
        {
            try
            {
                
                    // A new id is stored with the caller's timestamp. An existing id takes the new
                    // corners and gets DateTime.UtcNow as its timestamp, which restarts its 600 ms
                    // hold.
                    _dict_of_boxes.AddOrUpdate(box_to_insert._object_id, box_to_insert, (key, existingVal) => {
                        existingVal._x1 = box_to_insert._x1;
                        existingVal._y1 = box_to_insert._y1;
                        existingVal._x2 = box_to_insert._x2;
                        existingVal._y2 = box_to_insert._y2;
                        existingVal._timeStamp = DateTime.UtcNow;
                        return existingVal; });
                _addOn = addon;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, BCA_Definition.StaticName + LoggingLevel.LOG_BB, "Exception while trying to insert a new bounding box" + ex.ToString(), null);
            }
        }
        public static bool is_point_inside(Box b1, double x, double y)
        {
            // Edges are inclusive, and the test expects x1 <= x2 and y1 <= y2. For the box 0.1,0.2
            // to 0.5,0.6, the point 0.5,0.3 counts as inside.
            return x >= b1._x1 && x <= b1._x2 && y >= b1._y1 && y <= b1._y2;
        }

        public Nullable<Box> query_with_point(double x, double y)
        {
            try
            {
                // When boxes overlap, the first match in dictionary order is returned; null means
                // no box contains the point.
                foreach (KeyValuePair<int, Box> temp in _dict_of_boxes)
                {
                    if (is_point_inside(temp.Value, x, y))
                        return temp.Value;
                }
                return null;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, BCA_Definition.StaticName + LoggingLevel.LOG_BB, "Exception while trying to update a new bounding box" + ex.ToString(), null);
                return null;
            }
        }

        public bool obj_id_exists(int id)
        {
            return _dict_of_boxes.ContainsKey(id);
        }

        public string printBB()
        {
            StringBuilder stringToAdd = new StringBuilder("");
            stringToAdd.Append("--- Currently available bounding boxes ---\n");
            foreach (var boxes in _dict_of_boxes)
            {
                stringToAdd.Append("\n" + boxes.Value._object_id.ToString() + " " + boxes.Value._timeStamp.ToString() + "\n x1 " + boxes.Value._x1.ToString() + " y1 " + boxes.Value._y1.ToString() + " x2 " + boxes.Value._x2.ToString() + " y2 " + boxes.Value._y2.ToString() + " \n");
            }

            return stringToAdd.ToString();
        }
    }
}
