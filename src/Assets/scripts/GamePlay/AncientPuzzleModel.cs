/*
 * Builds pieces for a 5 by 5 model whose base pieces are child transforms of Model, and each base
 * holds one child per edge type. LoadPieces caches the bases under two-digit keys and sets
 * IsValid. CreatePiece later finds a base from the key built out of blenderId, picks the child for
 * the type that ComputePieceType gave, and clones it onto the board grid. GetIdInModel and
 * CreatePieceName give the placed pieces their wrapped ids and names.
 */
using System.Collections;
using UnityEngine;

namespace Assets.scripts.GamePlay
{
    public class AncientPuzzleModel : JigsawModel
    {
        /// <summary>
        /// Maps a two-digit key such as "35" to its base transform; a missing base is stored as
        /// null.
        /// </summary>
        private readonly Hashtable _basePieceTransforms = new Hashtable();

        public AncientPuzzleModel()
        {
            PieceScale = new Vector3(11.45f, 11.45f, 36.14547f);
            // LoadPieces scans a fixed 5 by 5 set of bases whatever these two values are.
            PiecesInRow = 5;
            PiecesInColumn = 5;
            BaseScale = 0.2f;
            RayCastingLayer = 31;
        }

        public override string Name
        {
            get { return "ancient"; }
        }

        public override string DisplayName
        {
            get { return "Ancient Puzzle Forms"; }
        }

        public override string Description
        {
            get { return "5 different ancient puzzle piece forms"; }
        }

        public override GameObject CreatePiece(Vector2 blenderId, Vector2 matrixPosition, string pieceType)
        {
            // The key is the y digit followed by the x digit, so blenderId (x 3, y 2) gives "23",
            // and the child looked up is then for example "23TL".
            string transformName = string.Concat(string.Empty, blenderId.y, string.Empty, blenderId.x);
            Transform baseTransform = GetPiece(transformName, pieceType);
            if (baseTransform == null)
            {
                throw new System.NullReferenceException(string.Format("Base Piece '{0}{1}' could not be loaded.", transformName, pieceType));
            }

            // Cells are 2 units apart and rows run down the negative Y axis, so matrixPosition (1,
            // 2) lands at (2, -4, 0); the clone is also turned 180 degrees about Y.
            GameObject piece = (GameObject)Instantiate(baseTransform.gameObject, new Vector3(matrixPosition.x * 2, matrixPosition.y * -2, 0), Quaternion.Euler(new Vector3(0, 180, 0)));

            piece.AddComponent<BoxCollider>();

            piece.layer = RayCastingLayer;

            return piece;
        }

        /// <summary>
        /// Position is 1-based, and rows are tested before columns so that corners win over edges:
        /// on a 4 by 3 board (1,1) gives TL, (4,3) BR, (3,1) T, (1,2) L and (2,2) C.
        /// </summary>
        public override string ComputePieceType(Kernel.Puzzles.PuzzleSettings settings, Vector2 position)
        {
            var x = position.x;
            var y = position.y;

            string pieceType = "C";
            if (y == 1)
            {
                if (x == 1)
                {
                    pieceType = "TL";
                }
                else if (x == settings.Size.x)
                {
                    pieceType = "TR";
                }
                else
                {
                    pieceType = "T";
                }
            }
            else if (y == settings.Size.y)
            {
                if (x == 1)
                {
                    pieceType = "BL";
                }
                else if (x == settings.Size.x)
                {
                    pieceType = "BR";
                }
                else
                {
                    pieceType = "B";
                }
            }
            else if (x == 1)
            {
                pieceType = "L";
            }
            else if (x == settings.Size.x)
            {
                pieceType = "R";
            }

            return pieceType;
        }

        public override string CreatePieceName(int rowInModel, int columnInModel, string modelType, int pieceId)
        {
            // Row 2, column 3, type TL and id 7 give "2_3_TL-7".
            return string.Format("{0}_{1}_{2}-{3}", rowInModel, columnInModel, modelType, pieceId);
        }

        public override int GetIdInModel(Kernel.Puzzles.PuzzleSettings settings, int startingIdInModel, int position)
        {
            // Wraps into 1..MaxAllowedIdForBlenderFile: with a max of 25 and a start of 24,
            // position 3 gives 26 % 25 = 1, while position 2 gives 0, which is replaced by 25.
            int id = (startingIdInModel + (position - 1)) % settings.MaxAllowedIdForBlenderFile;
            if (id == 0)
            {
                id = settings.MaxAllowedIdForBlenderFile;
            }
            return id;
        }

        protected override void LoadPieces()
        {
            bool valid = false;
            // i becomes the first key digit, which matches blenderId.y in CreatePiece;
            // Hashtable.Add throws on a repeated key, so this may run only once per instance.
            for (int i = 1; i <= 5; i++)
            {
                for (int j = 1; j <= 5; j++)
                {
                    string ident = string.Concat(string.Empty, i, string.Empty, j);
                    Transform basePiece = GetBase(ident);
                    if (basePiece == null)
                    {
                        valid = true;
                    }
                    _basePieceTransforms.Add(ident, basePiece);
                }
            }
            IsValid = !valid;
        }

        private Transform GetPiece(string ident, string piece)
        {
            Transform baseTransfrom = _basePieceTransforms[ident] as Transform;
            // Returns null when the base is absent, or when the base has no child named key plus
            // upper-cased type.
            return baseTransfrom == null ? null : baseTransfrom.FindChild(ident + piece.ToUpper());
        }

        private Transform GetBase(string ident)
        {
            return Model.transform.FindChild(ident);
        }
    }
}
