#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
#endregion

namespace Test_Multiplayer_Shooter
{
    /// <summary>
    /// Classe de la camera

    /// </summary>
    public class Camera : Microsoft.Xna.Framework.GameComponent
    {
        /// <summary>

        /// Old position of players
        /// </summary>
        public Vector3 old_position;

        /// <summary>
        /// Uppress pour detecter le début de l'appuie sur uppad
        /// </summary>
        public bool uppress;

        /// <summary>
        /// Downpress pour detecter le début de l'appuie sur downpad
        /// </summary>
        public bool downpress;
        /// <summary>
        /// Apress pour detecter l'appuie sur le bouton A
        /// </summary>
        public bool apress;
        /// <summary>
        /// Bpress pour detecter l'appuie sur le bouton B
        /// </summary>
        public bool bpress;
        /// <summary>
        /// Ypress pour detecter l'appuie sur le bouton Y
        /// </summary>
        public bool ypress;
        /// <summary>
        /// Xpress pour detecter l'appuie sur le bouton X
        /// </summary>
        public bool xpress;

        /// <summary>
        /// Startpress pour detecter l'appuie sur le bouton start
        /// </summary>
        public bool startpress;
        /// <summary>
        /// Etat actuel de la manette
        /// </summary>
        public GamePadState current;
        /// <summary>
        /// Etat precedent de la manette
        /// </summary>
        public GamePadState previous;

        /// <summary>
        /// robot gamer
        /// </summary>
        public Gamer gamer;

        /// <summary>
        /// Viewport du smodel
        /// </summary>
        public Viewport viewport;

        /// <summary>
        /// Numero du joueur
        /// </summary>
        public PlayerIndex which;
        /// <summary>
        /// Image du joueur
        /// </summary>
        public Texture2D picture;

        /// <summary>
        /// Position de la camera
        /// </summary>
        public Vector3 cameraPosition;
        /// <summary>
        /// Direction de la camera
        /// </summary>
        public Vector3 cameraDirection;
        /// <summary>
        /// Vecteur haut de la camera
        /// </summary>
        public Vector3 cameraUp;

        /// <summary>
        /// Rotation haut-bas
        /// </summary>
        public float updownRot;

        /// <summary>
        /// Rotation lateral
        /// </summary>
        public float leftrightRot;

        /// <summary>
        /// Get and set la matrice de vue de la camera
        /// </summary>
        public Matrix view { get; protected set; }
        /// <summary>
        /// Get and set la matrice de projection de la camera
        /// </summary>
        public Matrix projection { get; protected set; }

        /// <summary>
        /// booleen pour switchSwitch player

        /// </summary>
        public bool has_power = false;
        /// <summary>
        /// Play the death sound
        /// </summary>
        public bool play_death_sound = false;
        /// <summary>
        /// Numero du modele du joueur (0 = bleu ; 1 = rouge)
        /// </summary>
        public int player_model = 0;
        /// <summary>
        /// Skin du joueur
        /// </summary>
        public int player_skin = 0;

        /// <summary>
        /// est-ce que le joueur est vivant ?
        /// </summary>
        public bool death_particles = false;
        /// <summary>
        /// est-ce que les touches sont inversés ?
        /// </summary>
        public bool inverted = false;
        /// <summary>
        /// Nombre de points du joueur
        /// </summary>
        public int points = 0;

        /// <summary>
        /// Is the player in the Switch cube ?
        /// </summary>
        public bool active = false;

        /// <summary>
        /// Falling du joueur pour la gravité
        /// </summary>
        public bool falling = true;

        /// <summary>
        /// Jumping du joueur pour la gravité
        /// </summary>
        public int jumping = 0;

        /// <summary>
        /// Temps max de saut
        /// </summary>
        public int jump_max = 60;
        /// <summary>
        /// Temps de rechargement
        /// </summary>
        public int reload_time = 0;
        /// <summary>
        /// Temps max de rechargement
        /// </summary>
        public int reload_max = 20;
        /// <summary>
        /// je teste les murs devant pour savoir si j'ai le droit de me deplacer
        /// </summary>
        public bool can_move_forward = true;
        /// <summary>
        /// je teste les murs derriere pour savoir si j'ai le droit de me deplacer
        /// </summary>
        public bool can_move_back = true;
        /// <summary>
        /// je teste les murs a gauche pour savoir si j'ai le droit de me deplacer
        /// </summary>
        public bool can_move_left = true;
        /// <summary>
        /// je teste les murs a droite pour savoir si j'ai le droit de me deplacer
        /// </summary>
        public bool can_move_right = true;

        /// <summary>
        /// Vitesse de rotation
        /// </summary>
        public float rotationSpeed = 0.025f;
        /// <summary>
        /// Sensibilité
        /// </summary>
        public float sensibility = 0.025f;
        /// <summary>
        /// Vitesse de deplacement
        /// </summary>
        public float movement_speed = 2.5f;

        /// <summary>
        /// second jump
        /// </summary>
        public int second_jump = 0;

        /// <summary>
        /// Camera constructor
        /// </summary>
        /// <param name="game">The Game.</param>
        /// <param name="pos">Position de la camera</param>
        /// <param name="target">Emplacement vise pas la camera</param>
        /// <param name="up">Vecteur up de la camera</param>
        /// <param name="p">Player Index</param>
        public Camera(Game game,Vector3 pos, Vector3 target, Vector3 up,PlayerIndex p)
            : base(game)
        {
            // Player Index
            which = p;

            // Create Camera
            cameraPosition = pos;
            // The target must differ from pos. A zero vector cannot be normalized and would give
            // NaN components.
            cameraDirection = target - pos;
            cameraDirection.Normalize();
            cameraUp = up;

            // Create LookAt
            CreateLookAt();
            // The ratio 800/480 is the full screen's; set_Viewport sets the ratio of the
            // viewport it picks.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f),
                800.0f /
                480.0f, 0.1f, 100.0f);
        }

        /// <summary>
        /// Function to set the 7 possible viewports
        /// </summary>
        /// <param name="player_number"> 0 = fullscreen 1 = top left 2 = top right 3= bottom left 4 = bottom right 5 = top half 6 = bottom half</param>
        public void set_Viewport(int player_number)
        {
            // Values outside 0 to 6 leave the existing viewport untouched. Each region covers one
            // part of an 800×480 back buffer, and the quadrants split it at x 400 and y 240.
            if (player_number == 0)
            {

                    viewport = new Viewport();
                    viewport.X = 0;
                    viewport.Y = 0;
                    viewport.Width = 800;
                    viewport.Height = 480;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            if (player_number == 1)
            {

                    viewport = new Viewport();
                    viewport.X = 0;
                    viewport.Y = 0;
                    viewport.Width = 400;
                    viewport.Height = 240;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            if (player_number == 2)
            {

                    viewport = new Viewport();
                    viewport.X = 400;
                    viewport.Y = 0;
                    viewport.Width = 400;
                    viewport.Height = 240;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            if (player_number == 3)
            {

                    viewport = new Viewport();
                    viewport.X = 0;
                    viewport.Y = 240;
                    viewport.Width = 400;
                    viewport.Height = 240;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            if (player_number == 4)
            {

                    viewport = new Viewport();
                    viewport.X = 400;
                    viewport.Y = 240;
                    viewport.Width = 400;
                    viewport.Height = 240;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            if (player_number == 5)
            {

                    viewport = new Viewport();
                    viewport.X = 0;
                    viewport.Y = 0;
                    viewport.Width = 800;
                    viewport.Height = 240;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            if (player_number == 6)
            {

                    viewport = new Viewport();
                    viewport.X = 0;
                    viewport.Y = 240;
                    viewport.Width = 800;
                    viewport.Height = 240;
                    viewport.MinDepth = 0.0f;
                    viewport.MaxDepth = 1.0f;
            }
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), viewport.AspectRatio, 0.1f, 100.0f);
        }

        /// <summary>
        /// Initialize
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Modifie la ViewMatrix en fonction de la rotation
        /// </summary>
        private void UpdateViewMatrix()
        {
            /* Allows the camera to move using only the rotationMatrix
             * The output of the rotationMatrix is transformed on the cameraDirection and cameraUp vectors
             * Meaning the camera's position is determine using the rotationMatrix instead of using the translationMatrix */

            Matrix rotationMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);
            // Forward is −Z in XNA's right-handed coordinates. Pitch is applied before yaw, so
            // looking up and down stays relative to the current heading.
            Vector3 transformedReference = new Vector3(0, 0, -1);
            Vector3 yaxis = new Vector3(0, 1, 0);
            Vector3 transformedVector = Vector3.Transform(transformedReference, rotationMatrix);
            // This stores a look-at point one unit ahead of cameraPosition, not a unit direction
            // as the constructor does. CreateLookAt would add cameraPosition to it again, so only
            // this method should use the value as set here.
            cameraDirection = cameraPosition + transformedVector;
            /* This allows us having a camera pitch for example without it being only on the y axis */
            cameraUp = Vector3.Transform(yaxis, rotationMatrix);
            view = Matrix.CreateLookAt(cameraPosition, cameraDirection, cameraUp);
        }

        /// <summary>
        /// Position du perso dans x ms
        /// </summary>
        /// <param name="vectorToAdd">Le vecteur du deplacement</param>
        public Vector3 future_position(Vector3 vectorToAdd)
        {

            // Computes the same step as AddToCameraPosition but leaves cameraPosition unchanged,
            // so walls can be tested before moving.
            Vector3 future_cameraPosition = Vector3.Zero;
            Matrix rotMatrix = Matrix.CreateRotationY(leftrightRot);
            // Without active, pitch is added, so forward follows where the camera looks.
            if (!active)
            {

                rotMatrix = Matrix.CreateRotationX(updownRot) * Matrix.CreateRotationY(leftrightRot);
            }

            Vector3 transformed = Vector3.Transform(vectorToAdd, rotMatrix);
            // This must match the branch in AddToCameraPosition, so the predicted position equals
            // where the player will really end up.
            if (active)
            {
                // Dropping Y keeps an active player moving on the ground plane even when looking
                // up or down. This also shortens the step when pitched.
                transformed.Y = 0;
                future_cameraPosition = cameraPosition + movement_speed  * transformed;
            }
            else
            {
                // When not active, pitch is included, so the player flies along the view direction
                // at three times the speed. With the defaults, one frame's step is 0.025 × 2.5 ×
                // 3, which is about 0.19 units, against 0.0625 when active.
                future_cameraPosition = cameraPosition + movement_speed * 3 * transformed;
            }
            return future_cameraPosition;
        }
        /// <summary>
        /// Ajoute a la position de la camera
        /// </summary>
        /// <param name="vectorToAdd">Le vecteur du deplacement</param>
        public void AddToCameraPosition(Vector3 vectorToAdd)
        {
            // By default only yaw is used, so an active player's moves follow the horizontal
            // heading.
            Matrix rotMatrix = Matrix.CreateRotationY(leftrightRot);
            if (!active)
            {
                rotMatrix = Matrix.CreateRotationX(updownRot) *
                                Matrix.CreateRotationY(leftrightRot);
            }
            /* Vector3 transformation in C# are done with matrices
             * We need to transform our vector by the camera's rotation 
             * so we move in the correct direction according to where we're facing */
            Vector3 transformedVector = Vector3.Transform(vectorToAdd, rotMatrix);
            // Same rule as future_position: an active player keeps a flat 1× step, otherwise the
            // step is free-flying at 3×.
            if (active)
            {
                transformedVector.Y = 0;
                cameraPosition += movement_speed * transformedVector;
            }
            else
            {
                cameraPosition += movement_speed * 3* transformedVector;
            }

            // The view is rebuilt right away so the new position is used at once. Update also
            // rebuilds it after all four moves.
            UpdateViewMatrix();
        }

        /// <summary>
        /// Update la camera
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // etat de la manette
            GamePadState padState = GamePad.GetState(which);

            // Contient la rotation du joystick droit dans x
            float leftrightRotationAmount = 0;
            // Contient la rotation du joystick droit dans y
            float updownRotationAmount = 0;

            // recuperation dew la position du joystick droit
            leftrightRotationAmount = padState.ThumbSticks.Right.X;
            // The Y axis is negated here and subtracted again below. The result is that pushing
            // the stick up raises updownRot. The inverted flag flips that.
            updownRotationAmount = -padState.ThumbSticks.Right.Y;

            // si les touches sont inversées
            if (inverted)
            {
                //On inverse la rotation
                updownRotationAmount *= -1;
            }

            // On modifie les angles de rotation
            leftrightRot -= rotationSpeed * leftrightRotationAmount;
            updownRot -= rotationSpeed * updownRotationAmount;

            // Clamp sur l'axe updown ( pas plus haut ou plus bas )
            if (updownRot < -1.3f) { updownRot = -1.3f; }
            // A limit of ±1.3 rad (about 74°) keeps the pitch short of straight up or down. At
            // ±90° the rotated up vector would lie along the view direction, and CreateLookAt
            // would break down.
            if (updownRot > 1.3f) { updownRot = 1.3f; }


            // Rotation is applied before movement, so the moves below use this frame's heading.
            UpdateViewMatrix();

            // si le robot n'a pas de mur devant lui
            if (can_move_forward)
            {

                //Si joueur 1 pousse le joystick en haut
                if (padState.ThumbSticks.Left.Y > 0.24f)
                {
                    // Rapproche le player de son joystick droit
                    AddToCameraPosition(new Vector3(0, 0, -sensibility));

                }
            }
            // si le robot n'a pas de mur derriere lui
            if (can_move_back)
            {

                //Si joueur 1 pousse le joystick en bas
                if (padState.ThumbSticks.Left.Y < -0.24f)
                {
                    // Rapproche la camera de son joystick droit

                    AddToCameraPosition(new Vector3(0.0f, 0.0f, sensibility));
                }
            }
            // si le robot n'a pas de mur a droite
            if (can_move_right)
            {

                //Si joueur 1 pousse le joystick en a droite
                if (padState.ThumbSticks.Left.X > 0.24f)
                {
                    // Rapproche le player de son joystick droit
                    AddToCameraPosition(new Vector3(sensibility, 0, 0));
                }
            }
            // si le robot n'a pas de mur a gauche
            if (can_move_left)
            {

                //Si joueur 1 pousse le joystick en a gauche
                if (padState.ThumbSticks.Left.X < -0.24f)
                {
                    // Rapproche le player de son joystick droit
                    AddToCameraPosition(new Vector3(-sensibility, 0.0f, 0.0f));

                }
            }
            // This is still needed when no move happened, because then AddToCameraPosition did not
            // run.
            UpdateViewMatrix();
            base.Update(gameTime);
        }

        /// <summary>
        /// Default camera matrix for testing
        /// </summary>
        private void CreateLookAt()
        {
            view = Matrix.CreateLookAt(cameraPosition, cameraPosition + cameraDirection, cameraUp);
        }

        /// <summary>
        /// Update de la gravité et du temps de rechargement pour le blaster
        /// </summary>
        public void Jump_Update()
        {
            // si le joueur est actif
            if (active)
            { 
            // si player ne peut pas encore tirer
            if (reload_time > 0)
            {
                // On reduit le temps d'attente avant de re-tirer
                reload_time--;
            }
            // si je ne saute pas
            if (jumping == 0)
            { // je tombe
                // Gravity is not applied here. This only sets falling, and some other part of the
                // game acts on it.
                falling = true;
            }
            else
            {
                // le saut est decrementé
                jumping--;
                // je ne suis pas en chute libre
                falling = false;
                // Calcul de l'ascension du joueur en fonction du temps du saut
                if (jumping > jump_max * 0.4f)
                {
                    // With jump_max 60 and jumping starting at 60, the bands after each decrement
                    // give these rises. 59 to 25 is 35 frames at 0.3, which is 10.5. 24 to 19 is 6
                    // frames at 0.2, which is 1.2. 18 to 13 is 6 frames at 0.1, which is 0.6. 12
                    // to 7 is 6 frames at 0.05, which is 0.3. 6 to 0 is 7 frames at 0.025, which
                    // is 0.175. The total rise is about 12.8 units. The thresholds scale with
                    // jump_max, so changing it changes both the height and the length of each
                    // band.
                    cameraPosition.Y += 0.3f;
                }
                else
                {
                    // The bands are tested from highest to lowest, so the first one that matches
                    // wins.
                    if (jumping > jump_max * 0.3f)
                    {
                        cameraPosition.Y += 0.2f;
                    }
                    else
                    {
                        if (jumping > jump_max * 0.2f)
                        {
                            cameraPosition.Y += 0.1f;
                        }
                        else
                        {
                            if (jumping > jump_max * 0.1f)
                            {
                                cameraPosition.Y += 0.05f;
                            }
                            else
                            {
                                cameraPosition.Y += 0.025f;
                            }
                        }
                    }
                }

                // si le player ne peut plus monter
                if (jumping == 0)
                {
                    // il tombe
                    falling = true;
                }
            }
            }
        }
    }
}
