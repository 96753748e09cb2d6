/*
 * Runs one jigsaw game on the board. StartPuzzle makes one piece per grid cell from the model and
 * textures it with its cell of the photo. It then restores each piece from the save, scatters it,
 * or leaves it at its target, fits the camera and raises Started. Each frame Update sends scroll,
 * pinch, touch or mouse input to Point, which routes it to Press, Drag or Release; Release turns a
 * tapped piece and passes it to Drop, which either puts its group in place through Solve or joins
 * it to a neighbour's group. Groups live in each piece's ConnectedPieceIds, so moving, turning and
 * solving act on a whole group, and CaptureState copies the board back into Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Puzzles;
using UnityEngine;

namespace Assets.scripts.GamePlay
{
    /// <summary>
    /// The puzzle on the board. It cuts the photo into the game's columns x rows of pieces of the
    /// scene's jigsaw model, each showing its own cell of the photo. In play the pieces lie
    /// scattered around the board: a press picks the piece under the pointer, a drag moves it with
    /// its joined group, a drop snaps it into its place or onto a matching neighbour, a tap turns
    /// it when rotation is on. Scroll or pinch zooms, dragging the empty board moves the camera.
    /// Positions are in the puzzle's own x,y plane, with piece (1, 1) at the origin.
    /// </summary>
    public class DemoJigsawPuzzle : JigsawBehaviour
    {
        /// <summary>The model places its pieces this far apart.</summary>
        private const float PieceDistance = 2f;
        /// <summary>
        /// Widest gap, in board units, between where a piece lies and where it belongs that still
        /// snaps it on a drop, both at its own place and beside a neighbour.
        /// </summary>
        private const float SnapDistance = 0.6f;
        /// <summary>
        /// A release after less total movement than this counts as a tap, which turns the piece
        /// when rotation is on.
        /// </summary>
        private const float DragDistance = 0.2f;
        /// <summary>
        /// Five units: the band around the board where scattered pieces land and that the default
        /// camera view leaves around the board.
        /// </summary>
        private const float ScatterMargin = 2.5f * PieceDistance;

        public string JigsawModelName;
        public Camera Camera;

        /// <summary>
        /// Filled row by row, so ids run 1 to columns x rows in list order.
        /// </summary>
        private readonly List<PuzzlePiece> _pieces = new List<PuzzlePiece>();
        private readonly System.Random _random = new System.Random();
        private JigsawModel _model;
        /// <summary>
        /// The rotation the model gives a fresh piece; SetPosition puts the quarter turns on top of
        /// it.
        /// </summary>
        private Quaternion _upright;
        private bool _running;
        private bool _paused;
        private PuzzlePiece _active;
        /// <summary>
        /// Sum of the board distances the active piece moved since the press, compared with
        /// DragDistance on release.
        /// </summary>
        private float _dragged;
        private bool _movingBoard;
        private Vector3 _lastPointer;
        /// <summary>
        /// Zero when no pinch is under way, so the first frame of a pinch only records its
        /// distance.
        /// </summary>
        private float _lastPinch;
        /// <summary>
        /// Orthographic size of the default view; zoom is held between a fifth of it and one and a
        /// half times it.
        /// </summary>
        private float _defaultZoom;

        public event EventHandler Started;
        public event EventHandler Cancelled;
        public event EventHandler PieceSolved;
        public event EventHandler PieceRelativelyMatched;
        public event EventHandler Solved;
        public event EventHandler Paused;
        public event EventHandler Resumed;
        public event EventHandler BoardZoomed;
        public event EventHandler BoardMoved;

        public PuzzleGame Data { get; private set; }

        /// <summary>
        /// A copy, so callers can't add or remove pieces.
        /// </summary>
        public PuzzlePiece[] Pieces
        {
            get { return _pieces.ToArray(); }
        }

        public bool IsSolved
        {
            // False while there are no pieces, so an empty board never counts as solved.
            get { return _pieces.Count > 0 && _pieces.All(p => p.IsSolved); }
        }

        private Camera BoardCamera
        {
            get { return Camera ?? Camera.main; }
        }

        private float Cell
        {
            // Distance between neighbouring targets: with a Spacing of 0.1 it is 2 x 1.1 = 2.2.
            get { return PieceDistance * (1 + Data.Settings.Spacing); }
        }

        /// <summary>
        /// Builds the pieces of the game, laid as the saved game left them, scattered, or as the
        /// whole picture when the settings don't scatter them.
        /// </summary>
        public void StartPuzzle(PuzzleGame data, Texture2D photo)
        {
            // Old pieces are destroyed first. Saved pieces win over scattering, and only unsolved
            // pieces are reordered; the game is marked running only once the board and camera are
            // ready.
            Clear();
            Data = data;
            var settings = data.Settings;
            _model = JigsawModel.GetModelInstance(settings.JigsawModelName);
            int columns = (int)settings.Size.x, rows = (int)settings.Size.y;
            for (var row = 1; row <= rows; row++)
            {
                for (var column = 1; column <= columns; column++)
                {
                    _pieces.Add(CreatePiece(photo, column, row));
                }
            }
            if (data.Pieces.Any())
            {
                Restore(data.Pieces);
            }
            else if (settings.ScatterPieces)
            {
                Scatter(_pieces);
            }
            ZIndexSetter.Reorder(_pieces.Where(p => !p.IsSolved).ToArray());
            ResetToDefaultCameraView();
            _running = true;
            _paused = false;
            Raise(Started);
        }

        private PuzzlePiece CreatePiece(Texture2D photo, int column, int row)
        {
            var settings = Data.Settings;
            // Ids count row by row: with 4 columns, row 2 column 3 gets id 7.
            var id = (row - 1) * (int)settings.Size.x + column;
            var pieceType = _model.ComputePieceType(settings, new Vector2(column, row));
            var idInModel = _model.GetIdInModel(settings, Data.StartingIdInModel, id);
            // Turns the model id into a column and row of the model: with 5 pieces in a row, id 7
            // gives (2, 2).
            var blenderId = new Vector2((idInModel - 1) % _model.PiecesInRow + 1, (idInModel - 1) / _model.PiecesInRow + 1);
            var gameObject = _model.CreatePiece(blenderId, new Vector2(column - 1, row - 1), pieceType);
            gameObject.name = _model.CreatePieceName((int)blenderId.y, (int)blenderId.x, pieceType, id);
            gameObject.transform.SetParent(transform);
            _upright = gameObject.transform.localRotation;

            var material = gameObject.GetComponent<Renderer>().material;
            material.mainTexture = photo;
            // Each piece shows one cell of the photo; rows count downward but texture offsets
            // count upward, so in a 4 x 4 game piece (1, 1) gets offset (0, 0.75).
            material.mainTextureScale = new Vector2(1f / settings.Size.x, 1f / settings.Size.y);
            material.mainTextureOffset = new Vector2((column - 1) / settings.Size.x, (settings.Size.y - row) / settings.Size.y);

            // Every shape other than the centre shape C counts as a border piece for
            // ToggleEdgePieces.
            var piece = new PuzzlePiece { Id = id, GameObject = gameObject, Column = column, Row = row, IsEdge = pieceType != "C" };
            // Pieces start at their targets, so a game that is neither restored nor scattered
            // shows the whole picture.
            SetPosition(piece, Target(piece));
            return piece;
        }

        public void Pause()
        {
            // Only sets the flag and raises the event; Update does nothing while paused.
            _paused = true;
            Raise(Paused);
        }

        public void Resume()
        {
            _paused = false;
            Raise(Resumed);
        }

        public void Cancel()
        {
            Clear();
            Raise(Cancelled);
        }

        /// <summary>Writes the pieces as they lie now into the game's data.</summary>
        public void CaptureState()
        {
            // Positions are local to the puzzle, and each connected id list is copied into a new
            // list.
            Data.Pieces = _pieces.Select(p => new PuzzleGame.PieceState
            {
                Id = p.Id,
                X = Position(p).x,
                Y = Position(p).y,
                Turns = p.Turns,
                IsSolved = p.IsSolved,
                ConnectedPieceIds = p.ConnectedPieceIds.ToList()
            }).ToList();
        }

        public void ResetToDefaultCameraView()
        {
            // The scatter band is included so scattered pieces are in view; the resulting size
            // becomes the zoom base.
            _defaultZoom = FitCamera(ScatterMargin);
        }

        public void ZoomToCongrats()
        {
            // A tighter view with half a piece of margin, used for the congratulations.
            FitCamera(PieceDistance / 2);
        }

        /// <summary>Throws the pieces that are neither solved nor joined around the board again.</summary>
        public void RescatterPieces()
        {
            // Joined pieces stay put, so no group is pulled apart.
            Scatter(_pieces.Where(p => !p.IsSolved && !p.HasAnyConnectedPiece).ToList());
        }

        /// <summary>On: only the border pieces and the solved ones stay on the board.</summary>
        public void ToggleEdgePieces(bool isOn)
        {
            foreach (var piece in _pieces)
            {
                // Off shows every piece again; on hides the inner pieces that are not yet solved.
                piece.GameObject.SetActive(!isOn || piece.IsEdge || piece.IsSolved);
            }
        }

        /// <summary>
        /// Hooks for subclasses; they do nothing here.
        /// </summary>
        protected virtual void OnPieceActivated(PuzzlePiece piece)
        {
        }

        protected virtual void OnPieceDeactivated(PuzzlePiece piece)
        {
        }

        protected virtual void OnPieceSolved(PuzzlePiece piece)
        {
        }

        private void Update()
        {
            // Nothing runs, not even the play timer, before a start, while paused, when the
            // settings forbid play, or once every piece is solved.
            if (!_running || _paused || Data == null || !Data.Settings.Interactable || IsSolved)
            {
                return;
            }
            Data.TotalPlayingTime += TimeSpan.FromSeconds(Time.deltaTime);
            var scroll = Input.GetAxis("Mouse ScrollWheel");
            if (scroll != 0)
            {
                // A positive wheel value shrinks the view: 0.1 gives a factor of 0.9, which zooms
                // in.
                Zoom(1 - scroll);
            }
            // Two or more touches only pinch; the pinch distance is cleared otherwise so the next
            // pinch starts afresh.
            if (Input.touchCount >= 2)
            {
                Pinch(Input.GetTouch(0).position, Input.GetTouch(1).position);
                return;
            }
            _lastPinch = 0;
            if (Input.touchCount == 1)
            {
                var touch = Input.GetTouch(0);
                // A single touch takes precedence over the mouse.
                Point(touch.position, touch.phase == TouchPhase.Began, touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled);
            }
            else if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            {
                // The mouse counts while its button goes down, is held or comes up this frame.
                Point(Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
            }
        }

        /// <summary>
        /// A press in the same frame as a release is handled as a press.
        /// </summary>
        private void Point(Vector3 screen, bool down, bool up)
        {
            if (down)
            {
                Press(screen);
            }
            else if (up)
            {
                Release();
            }
            else
            {
                Drag(screen);
            }
        }

        private void Press(Vector3 screen)
        {
            RaycastHit hit;
            // Only the model's raycast layer is hit, up to 1000 units away, and a solved piece
            // can't be picked; missing every unsolved piece starts moving the board instead.
            var piece = Physics.Raycast(BoardCamera.ScreenPointToRay(screen), out hit, 1000, 1 << _model.RayCastingLayer)
                ? _pieces.FirstOrDefault(p => p.GameObject == hit.collider.gameObject && !p.IsSolved)
                : null;
            _lastPointer = screen;
            _movingBoard = piece == null;
            _active = piece;
            _dragged = 0;
            if (piece != null)
            {
                ZIndexSetter.PlaceNearest(piece, Pieces);
                OnPieceActivated(piece);
            }
        }

        private void Drag(Vector3 screen)
        {
            var last = _lastPointer;
            _lastPointer = screen;
            if (_active != null)
            {
                // The step is measured in the puzzle's own plane, so the group follows the pointer
                // whatever the puzzle's transform.
                var delta = (Vector2)(BoardPoint(screen) - BoardPoint(last));
                Move(Group(_active), delta);
                _dragged += delta.magnitude;
            }
            else if (_movingBoard && screen != last)
            {
                // Both points are taken before the camera moves; moving the camera against the
                // pointer's step keeps the board under the finger.
                var delta = BoardCamera.ScreenToWorldPoint(screen) - BoardCamera.ScreenToWorldPoint(last);
                BoardCamera.transform.position -= new Vector3(delta.x, delta.y, 0);
                Raise(BoardMoved);
            }
        }

        private void Release()
        {
            var piece = _active;
            _active = null;
            _movingBoard = false;
            if (piece == null)
            {
                return;
            }
            // A tap turns the piece before the drop, so a turned group can still join a neighbour
            // turned alike.
            if (_dragged < DragDistance && Data.Settings.IsPieceRotated)
            {
                Turn(piece);
            }
            Drop(piece);
            // A piece that the drop solved gets OnPieceSolved and not the deactivation hook.
            if (!piece.IsSolved)
            {
                OnPieceDeactivated(piece);
            }
        }

        /// <summary>
        /// An upright piece near its place is solved there with its group; otherwise a piece that
        /// lies beside a neighbour as in the picture, turned alike, joins that neighbour's group.
        /// </summary>
        private void Drop(PuzzlePiece piece)
        {
            var group = Group(piece);
            // Only the dropped piece's distance is checked; the other members keep their offsets
            // to it and snap with it.
            if (group.All(p => p.Turns == 0) && (Position(piece) - Target(piece)).magnitude < SnapDistance)
            {
                Solve(group);
                return;
            }
            foreach (var member in group)
            {
                // Neighbours are the four grid cells one step away that are outside the group and
                // turned the same way.
                foreach (var neighbour in _pieces.Where(n => !group.Contains(n) && n.Turns == member.Turns
                                                             && Math.Abs(n.Column - member.Column) + Math.Abs(n.Row - member.Row) == 1))
                {
                    // The neighbour's target offset is turned with the group: for Cell 2 and one
                    // turn, the neighbour to the right (2, 0) is expected at (0, -2), below.
                    var expected = Turned(Target(neighbour) - Target(member), member.Turns);
                    var offset = Position(neighbour) - Position(member) - expected;
                    if (offset.magnitude >= SnapDistance)
                    {
                        continue;
                    }
                    // The group moves by the offset so it lies exactly beside the neighbour, then
                    // every member of the joined set lists all the others; the first match ends
                    // the drop.
                    Move(group, offset);
                    var joined = group.Concat(Group(neighbour)).ToList();
                    foreach (var p in joined)
                    {
                        p.ConnectedPieceIds = joined.Where(o => o != p).Select(o => o.Id).ToList();
                    }
                    // Joining a solved piece solves the whole joined set at its targets.
                    if (neighbour.IsSolved)
                    {
                        Solve(joined);
                    }
                    else
                    {
                        Raise(PieceRelativelyMatched);
                    }
                    return;
                }
            }
        }

        private void Solve(List<PuzzlePiece> group)
        {
            // Pieces already solved are skipped, and each newly solved one is set exactly on its
            // target.
            foreach (var p in group.Where(p => !p.IsSolved))
            {
                p.IsSolved = true;
                SetPosition(p, Target(p));
                OnPieceSolved(p);
            }
            ZIndexSetter.Place(group.ToArray(), ZIndexSetter.Farest);
            // PieceSolved is raised once per call, and Solved only once every piece is done.
            Raise(PieceSolved);
            if (IsSolved)
            {
                Raise(Solved);
            }
        }

        /// <summary>Turns the piece's group a quarter clockwise around the piece.</summary>
        private void Turn(PuzzlePiece piece)
        {
            var center = Position(piece);
            foreach (var p in Group(piece))
            {
                // Each member turns a quarter and is swung around the dropped piece: a member at
                // centre + (2, 0) ends at centre + (0, -2).
                p.Turns = (p.Turns + 1) % 4;
                SetPosition(p, center + Turned(Position(p) - center, 1));
            }
        }

        private void Scatter(List<PuzzlePiece> pieces)
        {
            var size = Data.Settings.Size;
            // Width and height span the targets from piece (1, 1) to the last one.
            var width = (size.x - 1) * Cell;
            var height = (size.y - 1) * Cell;
            foreach (var piece in pieces)
            {
                var across = (float)_random.NextDouble();
                // Depth outside the board runs from 2 up to 4 units, measured from the span of the
                // targets.
                var depth = PieceDistance + (float)_random.NextDouble() * (ScatterMargin - PieceDistance * 1.5f);
                var sides = new[]
                {
                    new Vector2(-depth, -across * height),
                    new Vector2(width + depth, -across * height),
                    new Vector2(across * width, depth),
                    new Vector2(across * width, -height - depth)
                };
                // One side at random: left, right, above (positive y, since rows run down) or
                // below.
                var side = sides[_random.Next(sides.Length)];
                if (Data.Settings.IsPieceRotated)
                {
                    // Without rotation the piece keeps its current turns.
                    piece.Turns = _random.Next(4);
                }
                SetPosition(piece, side);
            }
        }

        private void Restore(IEnumerable<PuzzleGame.PieceState> states)
        {
            foreach (var state in states)
            {
                // Single throws when a saved id has no piece, so a save must match the game's
                // size.
                var piece = _pieces.Single(p => p.Id == state.Id);
                piece.Turns = state.Turns;
                piece.IsSolved = state.IsSolved;
                piece.ConnectedPieceIds = state.ConnectedPieceIds ?? new List<int>();
                SetPosition(piece, new Vector2(state.X, state.Y));
            }
            ZIndexSetter.Place(_pieces.Where(p => p.IsSolved).ToArray(), ZIndexSetter.Farest);
        }

        private void Zoom(float factor)
        {
            var camera = BoardCamera;
            // Zooming changes the orthographic size only, clamped around the default view.
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize * factor, _defaultZoom / 5, _defaultZoom * 1.5f);
            Raise(BoardZoomed);
        }

        private void Pinch(Vector2 first, Vector2 second)
        {
            var distance = (first - second).magnitude;
            if (_lastPinch > 0 && distance > 0 && distance != _lastPinch)
            {
                // Spreading fingers from 100 to 125 pixels gives 0.8, which zooms in.
                Zoom(_lastPinch / distance);
            }
            _lastPinch = distance;
        }

        /// <summary>Centres the camera on the board and fits it with the margin around it.</summary>
        private float FitCamera(float margin)
        {
            var camera = BoardCamera;
            var size = Data.Settings.Size;
            // The board spans its targets plus one piece and the margin on each side. For 4 x 4
            // with Cell 2 and margin 5 that is 6 + 2 + 10 = 18; at aspect 16/9 the size is max(9,
            // 9 / 1.78) = 9.
            var width = (size.x - 1) * Cell + PieceDistance + 2 * margin;
            var height = (size.y - 1) * Cell + PieceDistance + 2 * margin;
            var center = transform.TransformPoint(new Vector3((size.x - 1) * Cell / 2, -(size.y - 1) * Cell / 2, 0));
            camera.transform.position = new Vector3(center.x, center.y, camera.transform.position.z);
            camera.orthographicSize = Math.Max(height / 2, width / 2 / camera.aspect);
            return camera.orthographicSize;
        }

        private void Clear()
        {
            foreach (var piece in _pieces)
            {
                Destroy(piece.GameObject);
            }
            _pieces.Clear();
            _active = null;
            // Data is kept, so CaptureState still writes into the last game's data after a cancel.
            _running = false;
        }

        private List<PuzzlePiece> Group(PuzzlePiece piece)
        {
            // The piece itself comes first; an id with no piece makes Single throw.
            return new[] { piece }.Concat(piece.ConnectedPieceIds.Select(id => _pieces.Single(p => p.Id == id))).ToList();
        }

        private void Move(IEnumerable<PuzzlePiece> pieces, Vector2 delta)
        {
            foreach (var p in pieces)
            {
                SetPosition(p, Position(p) + delta);
            }
        }

        private Vector2 Target(PuzzlePiece piece)
        {
            // Piece (1, 1) sits at the origin, columns run along +x and rows down along -y.
            return new Vector2((piece.Column - 1) * Cell, -(piece.Row - 1) * Cell);
        }

        private static Vector2 Position(PuzzlePiece piece)
        {
            return piece.GameObject.transform.localPosition;
        }

        private void SetPosition(PuzzlePiece piece, Vector2 position)
        {
            var transform = piece.GameObject.transform;
            // The depth is kept for draw order, and the rotation is rebuilt from Turns on every
            // call, so a change to Turns shows at the next SetPosition.
            transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
            transform.localRotation = Quaternion.AngleAxis(-90 * piece.Turns, Vector3.forward) * _upright;
        }

        /// <summary>The offset turned clockwise by the quarter turns.</summary>
        private static Vector2 Turned(Vector2 offset, int turns)
        {
            for (var i = 0; i < turns; i++)
            {
                // A quarter clockwise: (x, y) becomes (y, -x), so (2, 0) becomes (0, -2).
                offset = new Vector2(offset.y, -offset.x);
            }
            return offset;
        }

        private Vector3 BoardPoint(Vector3 screen)
        {
            // Screen point to world through the board camera, then into the puzzle's local plane.
            return transform.InverseTransformPoint(BoardCamera.ScreenToWorldPoint(screen));
        }

        private void Raise(EventHandler handler)
        {
            // An event with no subscribers is null and is skipped.
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
