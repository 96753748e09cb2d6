/*
 * Abstract base for piece models, holding the settings a subclass fills in, such as grid size,
 * scales, materials and the raycast layer. Subclasses describe the pieces and build them, while
 * Start calls LoadPieces once, and that call decides IsValid. GetModelInstance finds a loaded
 * model by its Name.
 */
using System;
using System.Linq;
using Assets.scripts.Extensions;
using UnityEngine;

namespace Assets.scripts.GamePlay
{
    public abstract class JigsawModel : Kernel.Common.JigsawBehaviour
    {
        public GameObject Model;
        public Material HorizontalLinesMaterial;
        public Material VertialLinesMeterial;
        public Material SampleImageMaterial;
        public Material PieceSurfaceMaterial;
        public Material PieceBaseMaterial;
        public Vector3 PieceScale;
        public int PiecesInRow;
        public int PiecesInColumn;
        public float BaseScale;
        [ReadOnlyInspector]public string MetaInfos;

        public abstract string Name { get; }

        public abstract string DisplayName { get; }
        
        public abstract string Description { get; }

        public abstract GameObject CreatePiece(Vector2 blenderId, Vector2 matrixPosition, string pieceType);
        
        public abstract string ComputePieceType(Kernel.Puzzles.PuzzleSettings settings, Vector2 position);
        
        public abstract string CreatePieceName(int rowInModel, int columnInModel, string modelType, int pieceId);

        public abstract int GetIdInModel(Kernel.Puzzles.PuzzleSettings settings, int startingIdInModel, int position);

        protected abstract void LoadPieces();


        /// <summary>
        /// Layer that new pieces are put on for raycasting.
        /// </summary>
        public int RayCastingLayer = 31;

        protected JigsawModel()
        {
            // Calls the derived overrides from the base constructor, so they must not depend on
            // derived-constructor state: AncientPuzzleModel gives "ancient ('Ancient Puzzle
            // Forms': 5 different ancient puzzle piece forms)".
            MetaInfos = string.Format("{0} ('{1}': {2})", Name, DisplayName, Description);
        }

        [HideInInspector]
        public bool IsValid { get; protected set; }

        [HideInInspector]
        public int TotalPieces
        {
            // A 5 by 5 model gives 25.
            get { return PiecesInColumn*PiecesInRow; }
        }

        public static JigsawModel GetModelInstance(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Model name is required.", "name");
            }

            // Matches Name without regard to case and returns null when no active loaded model
            // matches.
            return FindObjectsOfType<JigsawModel>().FirstOrDefault(model => string.Equals(model.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        private void Start()
        {
            LoadPieces();
        }
    }
}
